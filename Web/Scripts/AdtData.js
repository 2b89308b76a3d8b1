// The audit file's licence: the pasted licence goes to CommonService.DecryptAndSaveFileSettings,
// which refuses one that does not decrypt.
window.addEventListener('load', function () {
    document.getElementById('saveLicence').addEventListener('click', function () {
        var message = document.getElementById('licenceMessage');
        var request = new XMLHttpRequest();
        request.open('POST', '../Services/CommonService.asmx/DecryptAndSaveFileSettings');
        request.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
        request.onload = function () {
            message.textContent = request.status == 200 ? 'Licencija įrašyta.' : 'Licencija netinka: ' + (JSON.parse(request.responseText || '{}').Message || request.status);
        };
        request.send(JSON.stringify({ payload: document.getElementById('licence').value }));
    });
});
