/*
 * Provides a text box that picks a row from a DataTable whose column 0 holds a key of type T,
 * while showing the text of the first column with a positive length. The table is either passed in
 * or loaded from the server on first need through SqlSelect. The Value setter is where the key,
 * selectedIndex and the displayed Text are updated together, and where ValueChanged and
 * ValueModified are raised. Typed text is resolved to a row on validation, and the arrow keys step
 * through the rows. The drop-down button opens DropDownForm, whose DropDownGrid writes the current
 * row back into Value as the user moves through the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Optimum.Library
{
    public abstract class ComboBox<T> : TextBox
    {
        //==========================================================================================
        // Private declarations
        //==========================================================================================

        private Server server;
        /// <summary>
        /// Null until loaded; always assigned through the DataTable property so the autocomplete
        /// list is rebuilt each time.
        /// </summary>
        private DataTable dataTable;
        private T _value;
        /// <summary>
        /// Holds the Value captured by StoreValue until RestoreValue writes it back.
        /// </summary>
        private T storedValue;
        /// <summary>
        /// Row index of Value in DataTable, or null when Value matches no row; only the Value
        /// setter changes it.
        /// </summary>
        private int? selectedIndex;
        /// <summary>
        /// One display width per table column, with 0 or less meaning hidden; any table assigned
        /// must have at least this many columns.
        /// </summary>
        private int[] columnLengths;
        /// <summary>
        /// Index of the first positive entry in columnLengths; that column supplies Text, the
        /// autocomplete entries and the matches tried on validation.
        /// </summary>
        private int firstVisibleColumn;
        private string sqlWhere;

        //==========================================================================================
        // Public Properties
        //==========================================================================================

        public string SqlWhere
        {
            get { return sqlWhere; }
            set
            {
                // Null and empty count as the same filter, so switching between them does not
                // requery; any real change reloads the table and keeps the old Value where
                // possible.
                if ((sqlWhere.HasValue() ? sqlWhere : "") != (value.HasValue() ? value : ""))
                {
                    sqlWhere = value;
                    Requery();
                }
            }
        }

        public int? SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // A null, negative or past-the-end index fails this test and clears Value;
                // otherwise Value becomes the key in column 0 of that row, and the Value setter
                // then sets selectedIndex.
                if (value >= 0 && value <= DataTable.Rows.Count - 1)
                {
                    Value = (T)DataTable.Rows[(int)value][0];
                }
                else
                {
                    Value = default(T);
                }
            }
        }

        public DataRow SelectedRow
        {
            get { return (SelectedIndex != null) ? DataTable.Rows[(int)SelectedIndex] : null; }
        }

        public T Value
        {
            get { return _value; }
            set
            {
                // Both are read before anything changes: the old value decides whether events
                // fire, and Modified decides whether the change counts as a user edit.
                T oldValue = _value;
                bool hadModification = Modified;

                // Looks up the first row whose column 0 equals the new key; a key with no row
                // clears Value, selectedIndex and Text instead of keeping an unmatched key.
                DataRow row = DataTable.AsEnumerable().Where(x => x[0].Equals(value)).FirstOrDefault();
                if (row != null)
                {
                    _value = value;
                    selectedIndex = DataTable.Rows.IndexOf(row);
                    Text = row[firstVisibleColumn].ToString();
                }
                else
                {
                    _value = default(T);
                    selectedIndex = null;
                    Text = "";
                }
                // Text has already been refreshed by this point even when the key is unchanged,
                // but neither event fires in that case.
                if (object.Equals(_value, oldValue))
                    return;

                if (ValueChanged != null)
                    ValueChanged(this, new EventArgs());

                // ValueModified fires only if Modified was already true before this set, which is
                // why the key handlers and the drop-down set Modified just before assigning Value.
                if (hadModification && ValueModified != null)
                    ValueModified(this, new EventArgs());
            }
        }

        public override string SqlValue
        {
            get
            {
                // Picks the conversion by T; only int?, string, bool?, decimal? and DateTime? are
                // handled, and any other T throws when the property is read.
                var type = typeof(T);
                if (type == typeof(int?))
                {
                    return ExtensionMethods.ToInt((object)Value).ToSql();
                }
                else if (type == typeof(string))
                {
                    return ((object)Value as string).ToSql();
                }
                else if (type == typeof(bool?))
                {
                    return ExtensionMethods.ToBool((object)Value).ToSql();
                }
                else if (type == typeof(decimal?))
                {
                    return ExtensionMethods.ToDecimal((object)Value).ToSql();
                }
                else if (type == typeof(DateTime?))
                {
                    return ExtensionMethods.ToDateTime((object)Value).ToSql();
                }
                else
                    throw new Exception("Type {0} is not supported.".Arguments(type.ToString()));
            }
        }

        public override string ReportValue
        {
            get
            {
                // Same type dispatch as SqlValue, formatting with ToReport instead of ToSql.
                var type = typeof(T);
                if (type == typeof(int?))
                {
                    return ExtensionMethods.ToInt((object)Value).ToReport();
                }
                else if (type == typeof(string))
                {
                    return ((object)Value as string).ToReport();
                }
                else if (type == typeof(bool?))
                {
                    return ExtensionMethods.ToBool((object)Value).ToReport();
                }
                else if (type == typeof(decimal?))
                {
                    return ExtensionMethods.ToDecimal((object)Value).ToReport();
                }
                else if (type == typeof(DateTime?))
                {
                    return ExtensionMethods.ToDateTime((object)Value).ToReport();
                }
                else
                    throw new Exception("Type {0} is not supported.".Arguments(type.ToString()));
            }
        }

        public override string ReportParameterValue
        {
            get
            {
                if (!HasValue)
                    return null;

                var texts = new List<string>();
                // Joins the selected row's text in every column with a positive length, e.g.
                // lengths {0, 8, 20} on row (5, "AB", "Alpha") give "AB - Alpha".
                for (int i = 0; i < columnLengths.Length; i++)
                {
                    if (columnLengths[i] > 0)
                        texts.Add(SelectedRow[i].ToString());
                }
                return string.Join(" - ", texts.ToArray());
            }
        }

        public override bool HasValue
        {
            // True exactly when Value matched a table row.
            get { return SelectedIndex != null; }
        }

        //==========================================================================================
        // Public and protected declarations
        //==========================================================================================

        public DataTable DataTable
        {
            get
            {
                // Loads the table on first read through server and SqlSelect, going through the
                // setter so autocomplete is built.
                if (dataTable == null)
                    DataTable = server.GetDataTable(SqlSelect());
                return dataTable;
            }
            protected set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Every entry in columnLengths addresses a table column, so a narrower table is
                // rejected before it is stored.
                if (value.Columns.Count < columnLengths.Length)
                    throw new Exception("value.Columns.Count < columnLengths.Length");

                dataTable = value;

                // Suggestions are rebuilt from the first visible column of every row each time a
                // table is assigned.
                AutoCompleteStringCollection autoComplete = new AutoCompleteStringCollection();
                var texts = (from x in dataTable.AsEnumerable()
                             select x[firstVisibleColumn].ToString()).ToArray();
                autoComplete.AddRange(texts);
                AutoCompleteCustomSource = autoComplete;
            }
        }

        public event EventHandler ValueChanged;
        public event EventHandler ValueModified;
        /// <summary>
        /// Raised on F5 when a server is set, with this combo box as sender.
        /// </summary>
        public event EventHandler InsertNewRequested;

        //==========================================================================================
        // Private methods
        //==========================================================================================

        class DropDownForm : System.Windows.Forms.Form
        {
            ComboBox<T> comboBox;
            DropDownGrid grid;
            /// <summary>
            /// Stays false until the constructor has selected the initial row, so that selection is
            /// not written back into Value.
            /// </summary>
            bool loadComplete;
            /// <summary>
            /// Value at the moment the form opened, written back on Escape.
            /// </summary>
            T initialValue;

            public DropDownForm(ComboBox<T> comboBox)
            {
                this.comboBox = comboBox;
                initialValue = comboBox.Value;

                this.grid = new DropDownGrid(comboBox);
                this.grid.KeyUp += new KeyEventHandler(grid_KeyUp);
                this.grid.MouseClick += new MouseEventHandler(grid_MouseClick);
                this.grid.CurrentCellChanged += new EventHandler(grid_CurrentCellChanged);
                this.Controls.Add(this.grid);

                this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                this.ControlBox = false;
                this.ShowInTaskbar = false;

                // Shown from the constructor, so creating the form is enough to open it and the
                // caller keeps no reference.
                Show();

                if (initialValue != null)
                {
                    // Finds the grid row whose first cell, the first visible column, holds the
                    // selected row's display text; if several rows share that text, the first is
                    // chosen.
                    var row = grid.Rows.OfType<DataGridViewRow>().Where(x => x.Cells[0].Value.ToString() == comboBox.SelectedRow[comboBox.firstVisibleColumn].ToString()).FirstOrDefault();
                    if (row != null)
                        grid.CurrentCell = grid.Rows[(int)row.Index].Cells[0];
                }
                loadComplete = true;
            }

            protected override void OnLayout(LayoutEventArgs levent)
            {
                try
                {
                    base.OnLayout(levent);

                    // The form takes the grid's preferred size, which caps the height at ten rows.
                    this.grid.Size = this.grid.PreferredSize;
                    this.grid.Location = new Point(-1, 0);
                    Size = this.grid.Size;
                }
                catch (Exception error)
                {
                    error.ShowError();
                }
            }

            protected override void OnActivated(EventArgs e)
            {
                try
                {
                    base.OnActivated(e);
                    // Places the form just below the combo box, converting from the parent's
                    // client coordinates to screen coordinates.
                    Location = comboBox.Parent.PointToScreen(new Point(comboBox.Left, comboBox.Bottom));
                }
                catch (Exception error)
                {
                    error.ShowError();
                }
            }

            protected override void OnDeactivate(EventArgs e)
            {
                try
                {
                    base.OnDeactivate(e);
                    // Losing activation dismisses the list; unlike Escape, this keeps whatever row
                    // was last made current.
                    Close();
                }
                catch (Exception error)
                {
                    error.ShowError();
                }
            }

            private void grid_CurrentCellChanged(object sender, EventArgs e)
            {
                try
                {
                    // Once loading is complete, moving the current row by keys, typing or mouse
                    // hover updates Value right away.
                    if (loadComplete == false)
                        return;

                    SetValue();
                }
                catch (Exception error)
                {
                    error.ShowError();
                }
            }

            private void grid_KeyUp(object sender, KeyEventArgs e)
            {
                try
                {
                    // Return and Tab commit the current row and close the list.
                    if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab)
                    {
                        SetValue();
                        Close();
                    }
                    else if (e.KeyCode == Keys.Escape)
                    {
                        // Modified is set first so that writing the opening value back raises
                        // ValueModified if the value had moved.
                        comboBox.Modified = true;
                        comboBox.Value = initialValue;
                        Close();
                    }
                }
                catch (Exception error)
                {
                    error.ShowError();
                }
            }

            private void grid_MouseClick(object sender, MouseEventArgs e)
            {
                try
                {
                    SetValue();
                    Close();
                }
                catch (Exception error)
                {
                    error.ShowError();
                }
            }

            private void SetValue()
            {
                // Takes the table row bound to the current grid row. The grid is bound to the
                // same DataTable, so the row carries the key in column 0.
                var view = grid.CurrentRow.DataBoundItem as DataRowView;
                DataRow row = view != null ? view.Row : null;
                if (row == null)
                    return;

                // Set before Value so the Value setter raises ValueModified for this pick.
                comboBox.Modified = true;
                comboBox.Value = (T)row[0];
            }
        }

        class DropDownGrid : DataGridView
        {
            DateTime lastAutoCompleteTime;
            /// <summary>
            /// Characters typed within AutoCompleteTimeout of each other, used as a
            /// case-insensitive prefix search.
            /// </summary>
            string autoCompleteString = "";
            /// <summary>
            /// Last row found by the prefix search, or -1; a failed search returns the current cell
            /// to it.
            /// </summary>
            int lastRowIndex = -1;
            /// <summary>
            /// Rows shown before a vertical scroll bar is needed; also caps the preferred height.
            /// </summary>
            const int NoScroolRowCount = 10;
            /// <summary>
            /// Milliseconds between key presses after which a new search string starts.
            /// </summary>
            const int AutoCompleteTimeout = 2000;
            /// <summary>
            /// Stops a mouse move from being handled while an earlier one is still changing
            /// CurrentCell.
            /// </summary>
            bool underMouseMove = false;

            protected override bool ShowFocusCues
            {
                get { return false; }
            }

            public DropDownGrid(ComboBox<T> comboBox)
            {
                AllowUserToAddRows = false;
                AllowUserToResizeColumns = false;
                AllowUserToResizeRows = false;
                AutoGenerateColumns = false;
                AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
                BackgroundColor = SystemColors.ControlLight;
                BorderStyle = BorderStyle.None;
                CellBorderStyle = DataGridViewCellBorderStyle.None;
                AdvancedCellBorderStyle.Left = DataGridViewAdvancedCellBorderStyle.Single;
                ColumnHeadersVisible = false;
                GridColor = SystemColors.ControlText;
                Margin = Padding.Empty;
                MultiSelect = false;
                Padding = Padding.Empty;
                ReadOnly = true;
                RowHeadersVisible = false;
                RowTemplate.Height = Metrics.GetPreferredTextBoxHeight(false) + 3;
                ScrollBars = ScrollBars.Vertical;
                SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                StandardTab = true;

                // Adds a column for each positive length from the first visible one onward, so the
                // grid's column 0 is the text shown in the combo box.
                for (int i = comboBox.firstVisibleColumn; i < comboBox.columnLengths.Length; i++)
                {
                    int length = comboBox.columnLengths[i];
                    if (length > 0)
                        Columns.Add(new DropDownColumn(comboBox.DataTable.Columns[i].ColumnName, length));
                }
                // A single column spans the combo box width, narrowed by the scroll bar width when
                // there are more than ten rows; with several columns only the first is sized,
                // ending at the drop-down button and widened by the 3D border unless Compact.
                if (Columns.Count == 1)
                {
                    Columns[0].Width = comboBox.Width;
                    if (comboBox.DataTable.Rows.Count > NoScroolRowCount)
                        Columns[0].Width -= SystemInformation.VerticalScrollBarWidth;
                }
                else
                {
                    if (comboBox.Compact)
                        Columns[0].Width = comboBox.DropDownButton.Location.X;
                    else
                        Columns[0].Width = comboBox.DropDownButton.Location.X + SystemInformation.Border3DSize.Width;
                }
                // Set after the columns are defined; AutoGenerateColumns is off, so no other table
                // columns appear.
                DataSource = comboBox.DataTable;
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                try
                {
                    // Navigation and closing keys reset the typed prefix. Up and Down move rows as
                    // usual, while Return, Delete and Escape skip the grid's handling; the form
                    // acts on Return and Escape at KeyUp.
                    if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Return || e.KeyCode == Keys.Delete || e.KeyCode == Keys.Escape)
                    {
                        autoCompleteString = "";
                        if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Delete || e.KeyCode == Keys.Escape)
                            e.SuppressKeyPress = true;
                        else
                            base.OnKeyDown(e);
                    }
                    else
                    {
                        base.OnKeyDown(e);
                    }
                }
                catch (Exception error)
                {
                    error.ShowError();
                }
            }

            protected override void OnKeyPress(KeyPressEventArgs e)
            {
                try
                {
                    base.OnKeyPress(e);

                    // Example: typing "b" then "r" within two seconds searches for "BR"; after a
                    // pause of two seconds or more, the search starts over with the new character.
                    if ((DateTime.Now.Subtract(lastAutoCompleteTime)).TotalMilliseconds < AutoCompleteTimeout)
                    {
                        autoCompleteString = autoCompleteString + e.KeyChar.ToString();
                    }
                    else
                    {
                        autoCompleteString = e.KeyChar.ToString();
                    }
                    lastAutoCompleteTime = DateTime.Now;

                    if (Rows.Count != 0)
                    {
                        // Matches the first grid column ignoring case and takes the first matching
                        // row.
                        var row = Rows.OfType<DataGridViewRow>().Where(x => x.Cells[0].Value.ToString().ToUpper().StartsWith(autoCompleteString.ToUpper())).FirstOrDefault();
                        if (row != null)
                        {
                            CurrentCell = Rows[(int)row.Index].Cells[0];
                            lastRowIndex = (int)row.Index;
                        }
                        else
                        {
                            // With no match the search string is kept, a beep sounds, and the
                            // current cell returns to the last matched row.
                            SystemSounds.Beep.Play();
                            if (lastRowIndex > -1)
                                CurrentCell = Rows[(int)lastRowIndex].Cells[0];
                        }
                    }
                    else
                    {
                        SystemSounds.Beep.Play();
                    }
                }
                catch (Exception error)
                {
                    error.ShowError();
                }
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                try
                {
                    base.OnMouseMove(e);
                    if (underMouseMove)
                        return;

                    underMouseMove = true;
                    HitTestInfo info = HitTest(e.X, e.Y);
                    // Moves the current cell to the cell under the pointer, so hovering over rows
                    // also updates the combo box Value through the form's CurrentCellChanged
                    // handler.
                    if (CurrentCell != null && info.RowIndex >= 0 && info.ColumnIndex >= 0)
                    {
                        if (CurrentCell.RowIndex != info.RowIndex || CurrentCell.ColumnIndex != info.ColumnIndex)
                            CurrentCell = Rows[info.RowIndex].Cells[info.ColumnIndex];
                    }
                    underMouseMove = false;
                }
                catch (Exception error)
                {
                    error.ShowError();
                    // Cleared here too, or a single failure would stop all later hover tracking.
                    underMouseMove = false;
                }
            }

            public override Size GetPreferredSize(Size proposedSize)
            {
                // Height is the sum of the first ten row heights plus top and bottom borders, and
                // width adds the scroll bar only past ten rows; e.g. fifteen rows of 23 pixels
                // give 230 plus borders, with a scroll bar.
                int height  =Rows.OfType<DataGridViewRow>().Take(NoScroolRowCount).Sum(x => x.Height) + SystemInformation.BorderSize.Height * 2;
                return new Size(Columns.OfType<GridColumn>().Sum(x => x.Width) + (Rows.Count > NoScroolRowCount ? SystemInformation.VerticalScrollBarWidth : 0), height);
            }
        }

        class DropDownColumn : GridColumn
        {
            public DropDownColumn(string columnName, int length)
                : base("", columnName, length, HorizontalAlignment.Left)
            {
            }
       }
        //==========================================================================================
        // Public and protected methods
        //==========================================================================================

        private ComboBox(int[] columnLengths)
            : base(columnLengths.Where(x => x > 0).First(), true)
        {
            // The base receives the first positive length; First throws if every length is 0 or
            // less, so at least one column must be visible.
            this.Margin = Metrics.Margin;
            AutoCompleteMode = AutoCompleteMode.Suggest;
            AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.columnLengths = columnLengths;
            // Column 0 holds the key and may be hidden: lengths {0, 30} key on column 0 and show
            // column 1, giving firstVisibleColumn 1.
            this.firstVisibleColumn = Array.FindIndex(columnLengths, x => x > 0);
        }

        public ComboBox(int[] columnLengths, DataTable dataTable)
            : this(columnLengths)
        {
            // A table passed here is used as is; with no server, F4 and F5 do nothing.
            DataTable = dataTable;
        }

        public ComboBox(int[] columnLengths, Server server, string sqlWhere)
            : this(columnLengths)
        {
            // The table is loaded on first focus or first DataTable read rather than here; the
            // field is set directly so no requery runs.
            this.server = server;
            this.sqlWhere = sqlWhere;
        }

        protected override void OnEnter(EventArgs e)
        {
            try
            {
                base.OnEnter(e);
                // Only the first entry loads the table; later entries keep it until Requery.
                if (dataTable != null)
                    return;

                DataTable = server.GetDataTable(SqlSelect());
            }
            catch (Exception error)
            {
                error.ShowError();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                base.OnKeyDown(e);

                // Read-only boxes and Alt combinations get only the base handling.
                if (ReadOnly == true || e.Alt != false)
                    return;

                // Any other key counts as a user edit, so a Value change from the keys below
                // raises ValueModified.
                Modified = true;
                // Down with Control jumps to the last row; with no selection it starts at row 0;
                // otherwise it steps one row and stops at the last.
                if (e.KeyCode == Keys.Down)
                {
                    if (e.Control)
                    {
                        SelectedIndex = DataTable.Rows.Count - 1;
                    }
                    else if (SelectedIndex == null)
                    {
                        SelectedIndex = 0;
                    }
                    else if (SelectedIndex < DataTable.Rows.Count - 1)
                    {
                        SelectedIndex = SelectedIndex + 1;
                    }
                    SelectionStart = Text.Length;
                }
                else if (e.KeyCode == Keys.Up)
                {
                    // Up does nothing without a selection; with Control it jumps to row 0;
                    // otherwise it steps back and stops at row 0.
                    if (SelectedIndex == null)
                        return;

                    if (e.Control)
                    {
                        SelectedIndex = 0;
                    }
                    else if (SelectedIndex > 0)
                    {
                        SelectedIndex = SelectedIndex - 1;
                    }
                    SelectionStart = 0;
                }
                else if (e.KeyCode == Keys.F4 && server != null)
                    Requery();
                else if (e.KeyCode == Keys.F5 && server != null && InsertNewRequested != null)
                    InsertNewRequested(this, new EventArgs());
            }
            catch (Exception error)
            {
                error.ShowError();
            }
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            try
            {
                // An empty box clears Value. Otherwise an exact match on the shown text wins over
                // a prefix match, both ignoring case: with rows "Apple" and "Apricot", "apr"
                // selects "Apricot" and Text becomes "Apricot". No match clears both Value and
                // Text.
                if (Text == "")
                {
                    Value = default(T);
                }
                else
                {
                    var row = DataTable.AsEnumerable().Where(x => x[firstVisibleColumn].ToString().ToUpper().Equals(Text.ToUpper())).FirstOrDefault() ??
                              DataTable.AsEnumerable().Where(x => x[firstVisibleColumn].ToString().ToUpper().StartsWith(Text.ToUpper())).FirstOrDefault();
                    Value = row != null ? (T)row[0] : default(T);
                }
                base.OnValidating(e);
            }
            catch (Exception error)
            {
                // A failure cancels validation, so focus stays in the box.
                e.Cancel = true;
                error.ShowError();
            }
        }

        protected override void DropDownButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Typed text is resolved first so the list opens on the matching row.
                OnValidating(new CancelEventArgs());

                // An empty table shows a warning instead of an empty list.
                if (DataTable.Rows.Count == 0)
                {
                    Resx.Optimum.Library.ComboBox.xListIsEmpty.ShowWarningInformation();
                }
                else
                {
                    new DropDownForm(this);
                }
            }
            catch (Exception error)
            {
                error.ShowError();
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            var size = base.GetPreferredSize(proposedSize);
            // Adds width only when the first visible column's length is 3 or less: 8 pixels in
            // Compact mode, otherwise 8 minus the 3D border width and 2, e.g. 4 pixels with a
            // 2-pixel border.
            if (columnLengths[firstVisibleColumn] <= 3)
            {
                if (Compact)
                {
                    size.Width += 8;
                }
                else
                {
                    size.Width = size.Width + (8 - (SystemInformation.Border3DSize.Width + 2));
                }
            }
            return size;
        }

        public override void StoreValue()
        {
            // Paired with RestoreValue, which writes both back through the Value and Enabled
            // setters, so restoring raises ValueChanged when the value differs.
            storedValue = Value;
            storedEnabled = Enabled;
        }

        public override void RestoreValue()
        {
            Value = storedValue;
            Enabled = storedEnabled;
        }

        public override void ClearValue()
        {
            Value = default(T);
        }

        public void Requery()
        {
            // Does nothing until a table exists. Otherwise it reloads and reapplies the old Value,
            // which becomes default with empty Text if its key is gone; ValueChanged fires only in
            // that case.
            if (dataTable == null)
                return;

            var oldValue = Value;
            DataTable = server.GetDataTable(SqlSelect());
            Value = oldValue;
        }

        /// <summary>
        /// Supplies the query used whenever the table is loaded from the server; this base returns
        /// null and derived classes override it.
        /// </summary>
        public virtual string SqlSelect()
        {
            return null;
        }
    }
}
