// The cells of a working paper: a click opens the editor (a list for a list cell), the value is saved through
// Update.UpdateValue and the cells that depend on it are refreshed through CellService. A right
// click opens the cells' context menu: a new comment, the comment list and the change log.
Type.registerNamespace('ADDB');

ADDB.CellEngine = function () {
    ADDB.CellEngine.initializeBase(this);
};

ADDB.CellEngine.prototype = {
    initialize: function () {
        ADDB.CellEngine.callBaseMethod(this, 'initialize');
        var engine = this;
        this._click = function (e) { engine._onClick(e || window.event); };
        this._menu = function (e) { engine._onMenu(e || window.event); };
        if (document.addEventListener) {
            document.addEventListener('click', this._click, false);
            document.addEventListener('contextmenu', this._menu, false);
        }
    },
    dispose: function () {
        if (document.removeEventListener) {
            document.removeEventListener('click', this._click, false);
            document.removeEventListener('contextmenu', this._menu, false);
        }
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
    _onMenu: function (e) {
        var cell = this._cellOf(e.target || e.srcElement), menu = $get('cellsContextMenu');
        if (!cell || !menu) return;
        if (e.preventDefault) e.preventDefault();
        this._menuCell = cell;
        menu.style.position = 'absolute';
        menu.style.left = e.pageX + 'px';
        menu.style.top = e.pageY + 'px';
        menu.style.display = 'block';
    },
    _onClick: function (e) {
        var target = e.target || e.srcElement, menu = $get('cellsContextMenu');
        if (menu) menu.style.display = 'none';
        var action = target.getAttribute ? target.getAttribute('data-action') : null;
        if (action && this._menuCell) { this._cellDialog(action, this._menuCell); return; }
        var dialog = target.getAttribute ? (target.getAttribute('data-dialog-ok') || target.getAttribute('data-dialog-close')) : null;
        if (dialog) {
            if (target.getAttribute('data-dialog-ok')) this._addComment();
            $get(dialog).style.display = 'none';
            return;
        }
        var cell = this._cellOf(target);
        if (!cell || ADDB.CellEditor.cell === cell) return;
        var engine = this, index = parseInt(cell.getAttribute('data-cell'), 10);
        Torbeto.Service.CellService.getCellAttributes(this.pageKey(), index, function (a) {
            if (!a || !a.Editable) return;
            // The page's attributes hold the value drawn with the page; a cell saved since holds its last value.
            var saved = cell.getAttribute('data-value');
            if (saved !== null) a.Value = saved;
            var onSave = function (value) { engine.save(cell, index, a, value); };
            // A list cell (FieldType Select) chooses from the list its DataName names.
            if (a.FieldType === 4) {
                var c = ADDB.Common.config();
                Sys.Net.WebServiceProxy.invoke(c.selectServicePath, c.selectMethod, false, { tableName: a.DataName }, function (items) {
                    ADDB.CellEditor.open(cell, a.Value, onSave, items || []);
                }, ADDB.Common.showError);
                return;
            }
            var text = cell.innerText !== undefined ? cell.innerText : cell.textContent;
            ADDB.CellEditor.open(cell, text, onSave);
        }, ADDB.Common.showError);
    },
    save: function (cell, index, a, value) {
        var engine = this;
        Torbeto.Service.Update.UpdateValue(a.TableId, a.ColumnId, a.RowId, a.FieldType, value, a.FormatExpression,
            a.Value == null ? '' : String(a.Value), this.query('docCode'), a.WriteNegative ? 'True' : 'False', parseInt(this.query('DocumentId'), 10) || null,
            function (text) {
                // The cell keeps what the save kept: nothing when the server stored NULL and answered "".
                cell.setAttribute('data-value', text === '' ? '' : value);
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
    },
    _cellDialog: function (action, cell) {
        var engine = this, c = ADDB.Common.config();
        Torbeto.Service.CellService.getCellAttributes(this.pageKey(), parseInt(cell.getAttribute('data-cell'), 10), function (a) {
            engine._attributes = a;
            if (action === 'comment') {
                $get('addCommentsDialogText').value = '';
                engine._show(c.addCommentsDialogId);
            }
            else if (action === 'comments') engine._comments(a, cell);
            else LogService.getLog(a.TableId, a.ColumnId, a.RowId, function (rows) {
                engine._fill('showLogDialogList', rows, function (r) { return [r.Date + ' ' + r.Time, r.userName, r.value]; });
                engine._show(c.showLogDialogId);
            }, ADDB.Common.showError);
        }, ADDB.Common.showError);
    },
    _comments: function (a, cell) {
        var engine = this, service = Torbeto.Service.Common.CommentService;
        // Posted, though the method allows GET: Mono's script handler leaves a GET call's strings in their JSON quotes.
        Sys.Net.WebServiceProxy.invoke(service.get_path(), 'getComments', false, { tableId: a.TableId, columnId: a.ColumnId, rowId: a.RowId }, function (rows) {
            if (!rows || !rows.length) Sys.UI.DomElement.removeCssClass(cell, ADDB.Common.config().commentedFieldCssClass);
            engine._fill('showCommentsDialogList', rows, function (r) { return [r.Date + ' ' + r.Time, r.userName, r.comment]; }, function (r) {
                service.delComment(a.TableId, a.ColumnId, a.RowId, r.DateTime, r.documentId, function () { engine._comments(a, cell); }, ADDB.Common.showError);
            });
            engine._show(ADDB.Common.config().showCommentsDialogId);
        }, ADDB.Common.showError);
    },
    _addComment: function () {
        var a = this._attributes, cell = this._menuCell, text = $get('addCommentsDialogText').value;
        if (!a || !text) return;
        Torbeto.Service.Common.CommentService.addComment(a.TableId, a.ColumnId, a.RowId, text, this.query('docCode'), function () {
            Sys.UI.DomElement.addCssClass(cell, ADDB.Common.config().commentedFieldCssClass);
        }, ADDB.Common.showError);
    },
    // Fills a dialog's table, a row each; rows the user may delete get the delete image.
    _fill: function (id, rows, columns, remove) {
        var table = $get(id);
        while (table.rows.length) table.deleteRow(0);
        for (var i = 0; rows && i < rows.length; i++) {
            var row = table.insertRow(-1), values = columns(rows[i]);
            for (var j = 0; j < values.length; j++) row.insertCell(-1).appendChild(document.createTextNode(values[j] == null ? '' : values[j]));
            if (remove && rows[i].deleteVisible) {
                var image = document.createElement('img');
                image.src = ADDB.Common.config().deleteImage;
                image.alt = 'Šalinti';
                image.onclick = (function (r) { return function () { remove(r); }; })(rows[i]);
                row.insertCell(-1).appendChild(image);
            }
        }
    },
    _show: function (id) { $get(id).style.display = 'block'; }
};

ADDB.CellEngine.registerClass('ADDB.CellEngine', Sys.Component);

if (typeof (Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
