// A questionnaire: its questions from CommonService.GetQstQuestionsList, each answer saved as a cell
// of the question (Update.UpdateValue) when it is changed.
function callService(service, method, args, done) {
    var request = new XMLHttpRequest();
    request.open('POST', '../Services/' + service + '.asmx/' + method);
    request.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
    request.onload = function () {
        var reply = request.responseText ? JSON.parse(request.responseText) : {};
        if (request.status != 200) document.getElementById('questionsMessage').textContent = reply.Message || request.status;
        else if (done) done(reply.d);
    };
    request.send(JSON.stringify(args));
}

window.addEventListener('load', function () {
    var documentId = parseInt(new URLSearchParams(location.search).get('DocumentId'), 10);
    callService('CommonService', 'GetQstQuestionsList', { documentId: documentId, parentIds: [], expandAll: true }, function (questions) {
        var table = document.getElementById('questions');
        questions.forEach(function (question) {
            var row = table.insertRow(-1);
            row.insertCell(-1).textContent = question.FllNo;
            row.insertCell(-1).textContent = question.Question;
            row.insertCell(-1).textContent = question.MtdReference || '';
            var cell = row.insertCell(-1);
            if (question.Group) { row.className = 'group'; return; }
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
