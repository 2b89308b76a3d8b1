// The significance level establishment: each group's amounts and levels from
// CommonService.GetSgnLvlGroupsEstablishmentList; the initial amounts are filled from the balance
// and profit report by PrefillSgnLvlGroupsEstablishment, and each group's initial level is edited as a
// cell.
function showGroups() {
    callService('CommonService', 'GetSgnLvlGroupsEstablishmentList', { parentIds: [], expandAll: true }, function (groups) {
        var table = document.getElementById('groups');
        while (table.rows.length > 1) table.deleteRow(1);
        groups.forEach(function (group) {
            var row = addRow(table, [group.FllNo, group.Description, group.IntAmount, group.RmnAftCrrAdtTime, group.IntSgnLvlRateText, null, group.IntSgnLvlAmount, group.FnlSgnLvlRateText],
                group.Group ? 'group' : null);
            if (!group.Group) addCellInput(row.cells[5], 'SgnLvlGroups', 'IntSgnLvlRate', group.Id, '', 3, showGroups);
        });
    });
}

window.addEventListener('load', function () {
    document.getElementById('prefill').addEventListener('click', function () {
        callService('CommonService', 'PrefillSgnLvlGroupsEstablishment', {}, showGroups);
    });
    showGroups();
});
