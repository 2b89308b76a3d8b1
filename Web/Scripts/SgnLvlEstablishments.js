// The significance level establishment: each group's amounts and levels from
// CommonService.GetSgnLvlGroupsEstablishmentList; the initial amounts are filled from the balance
// and profit report by PrefillSgnLvlGroupsEstablishment.
function showGroups() {
    callService('CommonService', 'GetSgnLvlGroupsEstablishmentList', { parentIds: [], expandAll: true }, function (groups) {
        var table = document.getElementById('groups');
        while (table.rows.length > 1) table.deleteRow(1);
        groups.forEach(function (group) {
            addRow(table, [group.FllNo, group.Description, group.IntAmount, group.RmnAftCrrAdtTime, group.IntSgnLvlRateText, group.FnlSgnLvlRateText], group.Group ? 'group' : null);
        });
    });
}

window.addEventListener('load', function () {
    document.getElementById('prefill').addEventListener('click', function () {
        callService('CommonService', 'PrefillSgnLvlGroupsEstablishment', {}, showGroups);
    });
    showGroups();
});
