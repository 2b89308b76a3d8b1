// Calls a web method of the site's services as JSON; a refusal is shown in the page's element with
// the id "message", and done gets the method's result.
function callService(service, method, args, done) {
    var request = new XMLHttpRequest();
    request.open('POST', '../Services/' + service + '.asmx/' + method);
    request.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
    request.onload = function () {
        var reply = request.responseText ? JSON.parse(request.responseText) : {};
        if (request.status != 200) document.getElementById('message').textContent = reply.Message || request.status;
        else if (done) done(reply.d);
    };
    request.send(JSON.stringify(args));
}

// Adds a row of these texts to a table.
function addRow(table, texts, className) {
    var row = table.insertRow(-1);
    texts.forEach(function (text) { row.insertCell(-1).textContent = text == null ? '' : text; });
    if (className) row.className = className;
    return row;
}

// A questionnaire (Questionaries, CstBsnInfo, IntCstData, PsbDoAdtEstimations): the document's questions
// from CommonService.GetQstQuestionsList, each answer and comment saved as a cell of the question
// (Update.UpdateValue) when it is changed.
function showQuestionnaire() {
    var documentId = parseInt(new URLSearchParams(location.search).get('DocumentId'), 10);
    callService('CommonService', 'GetQstQuestionsList', { documentId: documentId, parentIds: [], expandAll: true }, function (questions) {
        var table = document.getElementById('questions');
        questions.forEach(function (question) {
            var row = addRow(table, [question.FllNo, question.Question, question.MtdReference, null, null], question.Group ? 'group' : null);
            if (question.Group) return;
            ['Answer', 'Comment'].forEach(function (column, i) {
                addCellInput(row.cells[3 + i], 'Questionaries', column, question.Id, question[column], 0, null, documentId);
            });
        });
    });
}

// An input in the table's cell whose change saves the value as a cell of the row (Update.UpdateValue,
// a text unless type says otherwise: 1 number, 3 percent, logged under documentId if given); done runs after the save.
function addCellInput(cell, tableId, columnId, rowId, value, type, done, documentId) {
    var input = document.createElement('input');
    input.value = value || '';
    input.addEventListener('change', function () {
        callService('Update', 'UpdateValue', { tableId: tableId, columnId: columnId, rowId: rowId, type: type || 0, value: input.value,
            formatExpression: '{0}', oldValue: value || '', docCode: '', writeNegative: 'false', documentId: documentId || null }, done);
        value = input.value;
    });
    cell.appendChild(input);
}
