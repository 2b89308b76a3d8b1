// The editor of a working paper's cells: a text box over the cell being edited.
Type.registerNamespace('ADDB');

ADDB.CellEditor = {
    input: null,
    cell: null,
    open: function (cell, value, onSave) {
        var editor = ADDB.CellEditor;
        editor.close();
        var input = document.createElement('input');
        input.type = 'text';
        input.className = (window.__TorbetoConfig || {}).globalEditorCssClass || 'globalEditor';
        input.value = value == null ? '' : value;
        editor.input = input;
        editor.cell = cell;
        cell.setAttribute('data-text', cell.innerHTML);
        cell.innerHTML = '';
        cell.appendChild(input);
        input.focus();
        input.onkeydown = function (e) {
            e = e || window.event;
            if (e.keyCode === 13) { onSave(input.value); return false; }
            if (e.keyCode === 27) { editor.cancel(); return false; }
        };
        input.onblur = function () { if (editor.input === input) onSave(input.value); };
    },
    close: function (text) {
        var editor = ADDB.CellEditor;
        if (!editor.input) return;
        var cell = editor.cell;
        editor.input = null;
        editor.cell = null;
        cell.innerHTML = text !== undefined ? text : cell.getAttribute('data-text');
    },
    cancel: function () { ADDB.CellEditor.close(); }
};

if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
