// The significance distortion evaluations: each evaluation and its risk levels from
// CommonService.GetSgnDstEvaluationsList.
window.addEventListener('load', function () {
    callService('CommonService', 'GetSgnDstEvaluationsList', { parentIds: [], expandAll: true }, function (evaluations) {
        var table = document.getElementById('evaluations');
        evaluations.forEach(function (evaluation) {
            addRow(table, [evaluation.FllNo, evaluation.Name, evaluation.Description, evaluation.CntRskLevelText, evaluation.InbRskLevelText, evaluation.UnitedRskLevelText],
                evaluation.Group ? 'group' : null);
        });
    });
});
