// The risk calculation: each evaluation's risk levels and R factors from
// CommonService.GetTtlSgnDstEvaluationsList.
window.addEventListener('load', function () {
    callService('CommonService', 'GetTtlSgnDstEvaluationsList', { parentIds: [], expandAll: true }, function (risks) {
        var table = document.getElementById('risks');
        risks.forEach(function (risk) {
            addRow(table, [risk.FllNo, risk.Name, risk.MaxRiskPrc, risk.MaxRiskRFactor, risk.UnitedRskLevelText, risk.UnitedRskFactorText,
                risk.UndetectedRskLevelText, risk.UndetectedRskFactorText], risk.Group ? 'group' : null);
        });
    });
});
