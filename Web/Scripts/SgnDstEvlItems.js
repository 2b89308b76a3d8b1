// The risk evaluation questions under their evaluations, from CommonService.GetSgnDstEvaluationsQuestions;
// each question's comment is edited as a cell.
window.addEventListener('load', function () {
    callService('CommonService', 'GetSgnDstEvaluationsQuestions', { parentIds: [], expandAll: true, sgnDstEvaluationId: null }, function (questions) {
        var table = document.getElementById('questions');
        questions.forEach(function (question) {
            var row = addRow(table, [question.FllNo, question.Description, null, question.InbConclusion], question.Group ? 'group' : null);
            if (!question.Group) addCellInput(row.cells[2], 'SgnDstEvlItems', 'Comment', question.Id, question.Comment);
        });
    });
});
