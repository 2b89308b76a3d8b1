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
