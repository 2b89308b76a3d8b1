// The balance and profit report: its parts, lines and totals from CommonService.GetBlnProfitReport.
window.addEventListener('load', function () {
    callService('CommonService', 'GetBlnProfitReport', { parentIds: [], expandAll: true }, function (lines) {
        var table = document.getElementById('report');
        lines.forEach(function (line) {
            addRow(table, [line.Code, line.Name, line.ClnBlnBfrAdtSum, line.RmnAftClnCrrAdtTime, line.RmnAftCrrAdtTime, line.Dfr],
                line.IsHeader ? 'header' : line.IsTotal ? 'total' : line.Group ? 'group' : null);
        });
    });
});
