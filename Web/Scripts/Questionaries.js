// A questionnaire: its questions from CommonService.GetQstQuestionsList, each answer saved as a cell
// of the question (Update.UpdateValue) when it is changed.
window.addEventListener('load', function () {
    var documentId = parseInt(new URLSearchParams(location.search).get('DocumentId'), 10);
    callService('CommonService', 'GetQstQuestionsList', { documentId: documentId, parentIds: [], expandAll: true }, function (questions) {
        var table = document.getElementById('questions');
        questions.forEach(function (question) {
            var row = addRow(table, [question.FllNo, question.Question, question.MtdReference, null], question.Group ? 'group' : null);
            if (question.Group) return;
            var cell = row.cells[3];
            var answer = document.createElement('input');
            answer.value = question.Answer || '';
            answer.addEventListener('change', function () {
                callService('Update', 'UpdateValue', { tableId: 'Questionaries', columnId: 'Answer', rowId: question.Id, type: 0, value: answer.value,
                    formatExpression: '{0}', oldValue: question.Answer || '', docCode: '', writeNegative: 'false', documentId: documentId });
                question.Answer = answer.value;
            });
            cell.appendChild(answer);
        });
    });
});
