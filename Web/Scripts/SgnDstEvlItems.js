// The risk evaluation questions under their evaluations, from CommonService.GetSgnDstEvaluationsQuestions.
window.addEventListener('load', function () {
    callService('CommonService', 'GetSgnDstEvaluationsQuestions', { parentIds: [], expandAll: true, sgnDstEvaluationId: null }, function (questions) {
        var table = document.getElementById('questions');
        questions.forEach(function (question) {
            addRow(table, [question.FllNo, question.Description, question.Comment, question.InbConclusion], question.Group ? 'group' : null);
        });
    });
});
