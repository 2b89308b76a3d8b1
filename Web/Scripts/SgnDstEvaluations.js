// The significance distortion evaluations: each evaluation and its risk levels from
// CommonService.GetSgnDstEvaluationsList; the inherent risk conclusion is edited as a cell.
window.addEventListener('load', function () {
    callService('CommonService', 'GetSgnDstEvaluationsList', { parentIds: [], expandAll: true }, function (evaluations) {
        var table = document.getElementById('evaluations');
        evaluations.forEach(function (evaluation) {
            var row = addRow(table, [evaluation.FllNo, evaluation.Name, evaluation.Description, evaluation.CntRskLevelText, evaluation.InbRskLevelText, null, evaluation.UnitedRskLevelText],
                evaluation.Group ? 'group' : null);
            if (!evaluation.Group) addCellInput(row.cells[5], 'SgnDstEvaluations', 'InbConclusion', evaluation.Id, evaluation.InbConclusion);
        });
    });
});
