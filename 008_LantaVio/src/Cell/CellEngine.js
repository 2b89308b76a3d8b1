// The cells of a working paper: a click opens the editor, the value is saved through
// Update.UpdateValue and the cells that depend on it are refreshed through CellService.
Type.registerNamespace('ADDB');

ADDB.CellEngine = function () {
    ADDB.CellEngine.initializeBase(this);
};

ADDB.CellEngine.prototype = {
    initialize: function () {
        ADDB.CellEngine.callBaseMethod(this, 'initialize');
        var engine = this;
        this._click = function (e) { engine._onClick(e || window.event); };
        if (document.addEventListener) document.addEventListener('click', this._click, false);
    },
    dispose: function () {
        if (document.removeEventListener) document.removeEventListener('click', this._click, false);
        ADDB.CellEngine.callBaseMethod(this, 'dispose');
    },
    query: function (name) {
        var m = new RegExp('[?&]' + name + '=([^&]*)', 'i').exec(window.location.search);
        return m ? decodeURIComponent(m[1]) : '';
    },
    pageKey: function () { var p = $get('pageName'); return p ? p.value : ''; },
    _cellOf: function (element) {
        while (element && element.getAttribute) {
            if (element.getAttribute('data-cell') !== null) return element;
            element = element.parentNode;
        }
        return null;
    },
    _onClick: function (e) {
        var cell = this._cellOf(e.target || e.srcElement);
        if (!cell || ADDB.CellEditor.cell === cell) return;
        var engine = this, index = parseInt(cell.getAttribute('data-cell'), 10);
        Torbeto.Service.CellService.getCellAttributes(this.pageKey(), index, function (a) {
            if (!a || !a.Editable) return;
            var text = cell.innerText !== undefined ? cell.innerText : cell.textContent;
            ADDB.CellEditor.open(cell, text, function (value) { engine.save(cell, index, a, value); });
        }, ADDB.Common.showError);
    },
    save: function (cell, index, a, value) {
        var engine = this;
        Torbeto.Service.Update.UpdateValue(a.TableId, a.ColumnId, a.RowId, a.FieldType, value, a.FormatExpression,
            a.Value == null ? '' : String(a.Value), this.query('docCode'), a.WriteNegative ? 'True' : 'False', parseInt(this.query('DocumentId'), 10) || null,
            function (text) {
                ADDB.CellEditor.close(text);
                engine.refresh(index);
            },
            function (error) { ADDB.CellEditor.cancel(); ADDB.Common.showError(error); });
    },
    refresh: function (index) {
        Torbeto.Service.CellService.getRelatedCellsValues(this.pageKey(), index, function (values) {
            for (var i = 0; values && i < values.length; i++) {
                var other = document.querySelector('[data-cell="' + values[i].Cell + '"]');
                if (other) other.innerHTML = values[i].Value;
            }
        }, ADDB.Common.showError);
    }
};

ADDB.CellEngine.registerClass('ADDB.CellEngine', Sys.Component);

if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
