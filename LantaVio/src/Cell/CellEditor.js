// The editor of a working paper's cells: a text box over the cell being edited, or a list of the
// items given for a list cell.
Type.registerNamespace('ADDB');

ADDB.CellEditor = {
    input: null,
    cell: null,
    open: function (cell, value, onSave, items) {
        var editor = ADDB.CellEditor, saved = false;
        editor.close();
        // Saved once: a list's change or Enter, then the blur of the same editor, save one value.
        var save = function (value) { if (!saved) { saved = true; onSave(value); } };
        var input = document.createElement(items ? 'select' : 'input');
        if (items) {
            for (var i = 0; i < items.length; i++) input.options.add(new Option(items[i].Text, items[i].Value));
            input.onchange = function () { save(input.value); };
        }
        else input.type = 'text';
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
            if (e.keyCode === 13) { save(input.value); return false; }
            if (e.keyCode === 27) { editor.cancel(); return false; }
        };
        input.onblur = function () { if (editor.input === input) save(input.value); };
    },
    close: function (text) {
        var editor = ADDB.CellEditor;
        if (!editor.input) return;
        var cell = editor.cell, input = editor.input;
        // A list cell shows the chosen item's text, not the value saved.
        if (text !== undefined && input.tagName === 'SELECT' && input.selectedIndex >= 0) text = input.options[input.selectedIndex].text;
        editor.input = null;
        editor.cell = null;
        cell.innerHTML = text !== undefined ? text : cell.getAttribute('data-text');
    },
    cancel: function () { ADDB.CellEditor.close(); }
};

if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
