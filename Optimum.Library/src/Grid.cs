/*
 * Extends DataGridView so it either shows a DataTable or DataView set by the caller, or, when
 * built with a Server, loads a SQL batch itself and restores the scroll position and current cell
 * after each reload. Keyboard shortcuts, right clicks and double clicks become request events for
 * the host form to handle, except find and, in server mode, requery, which the grid runs itself.
 * Custom formatting and painting tint the current row, take per-row back colors from a data
 * column, centre icons in icon columns and centre header text. A disabled label is shown centred
 * under the headers when there are no rows, and user-resized column widths are written to the user
 * registry. The flags raiseKeyDown and raiseCurrentRowChanged are shared by Requery, OnKeyDown and
 * OnCurrentCellChanged to mute key handling and row-change events while data is reloaded or
 * handlers run.
 */
namespace Optimum.Library
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;

	public class Grid : DataGridView, IGrowable
	{
		/// <summary>
		/// Hides the base string indexer and casts with as, so a column that exists but is not a
		/// GridColumn gives null.
		/// </summary>
		public new GridColumn this[String columnName] { get { return Columns[columnName] as GridColumn; } }


		/// <summary>
		/// Each request event is raised only when it has subscribers, and only signals the host;
		/// the grid performs no action of its own for it.
		/// </summary>
		public event EventHandler SortAscendingRequested;
		public event EventHandler SortDescendingRequested;
		public event EventHandler FilterRequested;
		public event EventHandler RequeryRequested;
		public event EventHandler Requeried;
		public event EventHandler InsertNewRequested;
		public event EventHandler InsertCopyRequested;
		public event EventHandler EditRequested;
		public event EventHandler DeleteRequested;
		public event EventHandler DetailRequested;
		public event EventHandler ReportRequested;
		public event EventHandler ActionRequested;
		public event EventHandler CurrentRowChanged;
		public event EventHandler OptionsRequested;
		public event EventHandler SuggestRequested;
		public event EventHandler PasteRequested;


		public static class RegistryKeys
		{
			public const String ResizedColumns = @"Software\Optimum\ResizedColumns";
			public const String HiddenColumns = @"Software\Optimum\HiddenColumns";
		}


		private static StringFormat headerTextFormat;
		/// <summary>
		/// Builds the shared header format, centred both ways, and the header bounds correction
		/// used in OnCellPainting: 2 pixels off the width, and 4 off the height with visual styles
		/// or 2 without.
		/// </summary>
		static Grid()
		{
			headerTextFormat = new StringFormat(StringFormat.GenericTypographic);
			headerTextFormat.LineAlignment = StringAlignment.Center;
			headerTextFormat.Alignment = StringAlignment.Center;
			headerTextBoundsCorrection.X = -2;
			if (Application.RenderWithVisualStyles)
				headerTextBoundsCorrection.Y = -4;
			else
				headerTextBoundsCorrection.Y = -2;
		}

		/// <summary>
		/// A null server selects caller-supplied DataSource mode; a non-null one selects SQL mode
		/// driven by SetSql and Requery.
		/// </summary>
		private Server server;
		public Server Server { get { return this.server; } }

		/// <summary>
		/// Maps the current cell's grid row index straight into dataTable.Rows, so the grid rows
		/// must stay in the table's row order; with no current cell it returns null.
		/// </summary>
		public DataRow SelectedRow
		{
			get
			{
				if (this.CurrentCell != null)
					return this.dataTable.Rows[this.CurrentCell.RowIndex];
				return null;
			}
		}

		/// <summary>
		/// For a DataView this returns every row of the underlying table, not only the rows the
		/// view filters in; any other source gives null.
		/// </summary>
		public EnumerableRowCollection<DataRow> DataRows
		{
			get
			{
				if (this.DataSource is DataTable)
					return (this.DataSource as DataTable).AsEnumerable();
				if (this.DataSource is DataView)
					return (this.DataSource as DataView).Table.AsEnumerable();
				return null;
			}
		}

		/// <summary>
		/// Set by SetSql; while it is null, Requery returns at once without querying.
		/// </summary>
		private List<String> sqlBatch;
		/// <summary>
		/// The table behind the grid rows, indexed by grid row index in formatting, painting and
		/// SelectedRow.
		/// </summary>
		private DataTable dataTable;

		private Label noRecords;

		/// <summary>
		/// Current-row tint (highlight blended twice with the window color) and the orange,
		/// underlined hover style for detailable cells.
		/// </summary>
		private DataGridViewCellStyle currenRowCellStyle;
		private DataGridViewCellStyle detailableCellStyle;

		/// <summary>
		/// Read-only, single-cell selection with no row headers and vertical scrolling only;
		/// StandardTab lets Tab leave the grid instead of moving between cells.
		/// </summary>
		public Grid(Server server)
		{
			// Settings
			this.AllowUserToAddRows = false;
			this.AllowUserToResizeRows = false;
			this.AutoGenerateColumns = false;
			this.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
			this.BackgroundColor = BackColors.Optional;
			this.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
			this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			// Grid lines take the background color, so the lines drawn in OnCellPainting blend
			// with the background.
			this.GridColor = this.BackgroundColor;
			this.Margin = Metrics.Margin;
			this.MultiSelect = false;
			this.ReadOnly = true;
			this.RowTemplate.Height = Metrics.GetPreferredTextBoxHeight(false) + 5;
			this.RowHeadersVisible = false;
			this.ScrollBars = ScrollBars.Vertical;
			this.SelectionMode = DataGridViewSelectionMode.CellSelect;
			this.ShowCellToolTips = false;
			this.StandardTab = true;
			this.server = server;
			// The label is a child control of the grid, disabled and matching its background;
			// LayoutNoRecords positions it.
			this.noRecords = new Label(Resx.Optimum.Library.Grid.noRecords) { Enabled = false, BackColor = this.BackgroundColor };
			this.Controls.Add(this.noRecords);
			this.currenRowCellStyle = new DataGridViewCellStyle();
			this.currenRowCellStyle.BackColor = SystemColors.Highlight.Blend(SystemColors.Window).Blend(SystemColors.Window);
			this.detailableCellStyle = new DataGridViewCellStyle();
			this.detailableCellStyle.BackColor = BackColors.Orange;
			this.detailableCellStyle.Font = new Font(this.DefaultCellStyle.Font, FontStyle.Underline);
		}

		/// <summary>
		/// Row index for which the row change was last handled; -1 means none yet.
		/// </summary>
		private Int32 currentRowIndex = -1;
		private Boolean raiseCurrentRowChanged = true;
		private Boolean raiseKeyDown = true;

		/// <summary>
		/// Null DataSource clears the batch and table; caller mode takes the DataTable, or a
		/// ToTable copy of a DataView, as dataTable; SQL mode expects the DataTable assigned by
		/// Requery, which sets dataTable itself.
		/// </summary>
		protected override void OnDataSourceChanged(EventArgs e)
		{
			try
			{
				base.OnDataSourceChanged(e);
				if (this.DataSource == null)
				{
					this.sqlBatch = null;
					this.dataTable = null;
					this.noRecords.Visible = true;
				}
				else if (this.server == null)
				{
					if (this.DataSource is DataTable)
						this.dataTable = this.DataSource as DataTable;
					else if (this.DataSource is DataView)
						this.dataTable = (this.DataSource as DataView).ToTable();
					else
						throw new Exception("DataSource is not DataTable nor DataView.");
					this.noRecords.Visible = this.dataTable.Rows.Count == 0;
				}
				else
					this.noRecords.Visible = (this.DataSource as DataTable).Rows.Count == 0;
			}
			catch (Exception ex)
			{
				// Like every override here, errors are shown through ShowError instead of being
				// thrown to WinForms.
				ex.ShowError();
			}
		}

		/// <summary>
		/// While raiseKeyDown is false, even the base handling is skipped, so keys pressed during a
		/// requery or a CurrentRowChanged handler do nothing. Only the first matching shortcut
		/// fires, and Ctrl+A, Ctrl+Z and function keys without subscribers fall through silently.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			try
			{
				if (!this.raiseKeyDown)
					return;
				base.OnKeyDown(e);
				if (e.KeyCode == Keys.A && e.Control && this.SortAscendingRequested != null)
					this.SortAscendingRequested(this, new EventArgs());
				else if (e.KeyCode == Keys.Z && e.Control && this.SortDescendingRequested != null)
					this.SortDescendingRequested(this, new EventArgs());
				else if (e.KeyCode == Keys.F2 || (e.KeyCode == Keys.F && e.Control))
					this.Find();
				else if (e.KeyCode == Keys.F3 && this.FilterRequested != null)
					this.FilterRequested(this, new EventArgs());
				else if (e.KeyCode == Keys.F4)
				{
					// With a server F4 reloads directly; in caller mode the host must reload and
					// reassign DataSource.
					if (this.Server != null)
						this.Requery();
					else if (this.RequeryRequested != null)
						this.RequeryRequested.Invoke(this, new EventArgs());
				}
				else if (e.KeyCode == Keys.F5 && this.InsertNewRequested != null)
					this.InsertNewRequested(this, new EventArgs());
				else if (e.KeyCode == Keys.F6 && this.InsertCopyRequested != null)
					this.InsertCopyRequested(this, new EventArgs());
				else if (e.KeyCode == Keys.F7 && this.EditRequested != null)
					this.EditRequested(this, new EventArgs());
				else if (e.KeyCode == Keys.F8 && this.DeleteRequested != null)
					this.DeleteRequested(this, new EventArgs());
				else if (e.KeyCode == Keys.F9 && this.DetailRequested != null)
					this.DetailRequested(this, new EventArgs());
				else if (e.KeyCode == Keys.F11 && this.ReportRequested != null)
					this.ReportRequested(this, new EventArgs());
				else if (e.KeyCode == Keys.Apps && this.ActionRequested != null)
					this.ActionRequested(this, new EventArgs());
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			try
			{
				base.OnLayout(e);
				this.LayoutNoRecords();
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		protected override void OnColumnHeadersHeightChanged(EventArgs e)
		{
			try
			{
				base.OnColumnHeadersHeightChanged(e);
				this.LayoutNoRecords();
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		/// <summary>
		/// Stores the new width as text, e.g. "120", under the column's CustomWidthKey in the
		/// ResizedColumns key; columns with no key are not stored.
		/// </summary>
		protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
		{
			try
			{
				base.OnColumnWidthChanged(e);
				var gridColumn = e.Column as GridColumn;
				if (!gridColumn.CustomWidthKey.HasValue())
					return;
				RegistryKeys.ResizedColumns.SetUserRegistryValue(gridColumn.CustomWidthKey, gridColumn.Width.ToString());
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		/// <summary>
		/// Scrolls right when the entered column is off screen or clipped. It returns early when
		/// the grid is hidden, the form is missing or minimized, or the visible width of the column
		/// equals its full width.
		/// </summary>
		protected override void OnCellEnter(DataGridViewCellEventArgs e)
		{
			try
			{
				base.OnCellEnter(e);
				if (!this.Visible)
					return;
				var form = this.FindForm();
				if (form == null || form.WindowState == FormWindowState.Minimized || this.Columns[e.ColumnIndex].Displayed && GetColumnDisplayRectangle(e.ColumnIndex, true).Width >= GetColumnDisplayRectangle(e.ColumnIndex, false).Width)
					return;
				var columnOffset = 0;
				var index = e.ColumnIndex;
				// Walks left from the entered column, summing widths of undisplayed columns until
				// it reaches a displayed one or column 0. E.g. entering hidden column 3 (60 wide)
				// next to column 2, of which 50 of its 80 pixels show: columnOffset 60, cellOffset
				// 30, scroll by 90.
				while (index > 0 && !this.Columns[index].Displayed)
					columnOffset += this.Columns[index--].Width;
				var cellOffset = GetColumnDisplayRectangle(index, false).Width - GetColumnDisplayRectangle(index, true).Width;
				var scrollOffset = columnOffset + cellOffset;
				this.HorizontalScrollingOffset += scrollOffset;   // scroll (on the right)
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		protected override void OnScroll(ScrollEventArgs e)
		{
			try
			{
				base.OnScroll(e);
				// Only horizontal scrolls force a full repaint.
				if (e.ScrollOrientation != ScrollOrientation.HorizontalScroll)
					return;
				// Prevent too much time between vertical scroll and layers
				this.Invalidate();
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
			try
			{
				base.OnCellMouseDown(e);
				// Header rows are ignored; the clicked cell becomes current first so
				// ActionRequested handlers see that row through SelectedRow.
				if (e.Button != MouseButtons.Right || e.RowIndex < 0 || this.ActionRequested == null)
					return;
				this.CurrentCell = this[e.ColumnIndex, e.RowIndex];
				this.ActionRequested(this, new EventArgs());
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		protected override void OnCellMouseDoubleClick(DataGridViewCellMouseEventArgs e)
		{
			try
			{
				base.OnCellMouseDoubleClick(e);
				// A left double click on a data cell of an IDetailable column opens its detail;
				// headers and other columns are ignored.
				if (e.Button != MouseButtons.Left || e.RowIndex < 0 || !(this.Columns[e.ColumnIndex] is IDetailable))
					return;
				(this.Columns[e.ColumnIndex] as IDetailable).DetailValue();
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
		{
			try
			{
				base.OnCellMouseEnter(e);
				// Hover highlight: entering a detailable cell gives it the orange underlined style
				// and leaving resets the style to null, so the cell falls back to the row and
				// column styles.
				if (e.RowIndex < 0 || !(this.Columns[e.ColumnIndex] is IDetailable))
					return;
				this[e.ColumnIndex, e.RowIndex].Style = this.detailableCellStyle;
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		protected override void OnCellMouseLeave(DataGridViewCellEventArgs e)
		{
			try
			{
				base.OnCellMouseLeave(e);
				if (e.RowIndex < 0 || !(this.Columns[e.ColumnIndex] is IDetailable))
					return;
				this[e.ColumnIndex, e.RowIndex].Style = null;
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		/// <summary>
		/// Runs for each data cell before display; header cells are skipped.
		/// </summary>
		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			try
			{
				base.OnCellFormatting(e);
				if (e.RowIndex < 0)
					return;
				var column = this.Columns[e.ColumnIndex] as GridColumn;
				// The back color comes from another column of the same data row holding an ARGB
				// integer, and is skipped while the hover style is on the cell so the orange wins;
				// on the current row it is blended with the current-row tint.
				if (column.BackColorColumnName.HasValue() && e.CellStyle.BackColor != this.detailableCellStyle.BackColor)
				{
					var value = this.dataTable.Rows[e.RowIndex][column.BackColorColumnName];
					if (value != null && !(value is DBNull))
					{
						var original = Color.FromArgb(Convert.ToInt32(value));
						e.CellStyle.BackColor = this.CurrentRow != null && e.RowIndex == this.CurrentRow.Index ? this.currenRowCellStyle.BackColor.Blend(original) : original;
					}
				}
				// Option columns store an integer that indexes Options, e.g. a stored 2 shows
				// Options[2].
				if (column is OptionGridColumn && e.Value != null && !(e.Value is DBNull))
					e.Value = (column as OptionGridColumn).Options[Convert.ToInt32(e.Value)];
				// The current cell of a detailable column is underlined even without hover.
				if (column is IDetailable && this.CurrentCell != null && e.ColumnIndex == this.CurrentCell.ColumnIndex && e.RowIndex == this.CurrentCell.RowIndex)
					e.CellStyle.Font = this.detailableCellStyle.Font;
				// Non-wrapping columns show CRLF line breaks as spaces so multi-line text stays on
				// one line.
				if (column.DefaultCellStyle.WrapMode == DataGridViewTriState.False && e.Value != null && !(e.Value is DBNull))
					e.Value = e.Value.ToString().Replace("\r\n", " ");
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		/// <summary>
		/// Moves the current-row tint by setting it as the row default style on the current row and
		/// clearing it on the others; OnCurrentCellChanged invalidates the old and new rows so this
		/// runs for both.
		/// </summary>
		protected override void OnRowPrePaint(DataGridViewRowPrePaintEventArgs e)
		{
			try
			{
				base.OnRowPrePaint(e);
				if (e.RowIndex < 0)
					return;
				if (this.CurrentRow != null && e.RowIndex == this.CurrentRow.Index)
					this.Rows[e.RowIndex].DefaultCellStyle = this.currenRowCellStyle;
				else
					this.Rows[e.RowIndex].DefaultCellStyle = null;
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		private static Point headerTextBoundsCorrection;

		/// <summary>
		/// Paints two kinds of cells itself and sets Handled to skip default painting: icon column
		/// data cells, only while a current cell exists, and column headers.
		/// </summary>
		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			try
			{
				var focused = false;
				base.OnCellPainting(e);
				if (e.RowIndex >= 0 && this.CurrentCell != null && this.Columns[e.ColumnIndex] is IconGridColumn)
				{
					var columnn = this.Columns[e.ColumnIndex] as IconGridColumn;
					var bounds = new Rectangle(e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width - 1, e.CellBounds.Height - 1);
					Color color;
					// Background: highlight for the current cell, else the back color column's
					// value (blended on the current row), else window color, or the current-row
					// tint on the current row.
					if (e.ColumnIndex == this.CurrentCell.ColumnIndex && e.RowIndex == this.CurrentCell.RowIndex)
					{
						color = SystemColors.Highlight;
						focused = this.Focused;
					}
					else if (!columnn.BackColorColumnName.HasValue())
						color = e.RowIndex != this.CurrentCell.RowIndex ? SystemColors.Window : this.currenRowCellStyle.BackColor;
					else
					{
						var value = this.dataTable.Rows[e.RowIndex][columnn.BackColorColumnName];
						if (value != DBNull.Value)
						{
							color = Color.FromArgb(Convert.ToInt32(value));
							if (e.RowIndex == this.CurrentCell.RowIndex)
								color = this.currenRowCellStyle.BackColor.Blend(color);
						}
						else
							color = e.RowIndex != this.CurrentCell.RowIndex ? SystemColors.Window : this.currenRowCellStyle.BackColor;
					}
					// Bounds are one pixel smaller than the cell; the lines drawn below fill that
					// last pixel row and column with the grid color.
					using (var current = new SolidBrush(color))
					{
						e.Graphics.FillRectangle(current, bounds);
					}
					// icon
					var value2 = this.dataTable.Rows[e.RowIndex][columnn.Name];
					if (value2 != DBNull.Value)
					{
						// The cell value indexes Icons. The icon is centred and clamped into the
						// bounds: in 40x20 bounds a 16x16 icon sits at offset (12, 2), while a
						// 32x32 icon gets a y offset of -6, clamped to 0, and its height is cut to
						// 20.
						var icon = columnn.Icons[value2.ToInt().Value];
						var bounds2 = new Rectangle(bounds.X + (bounds.Width - icon.Width) / 2, bounds.Y + (bounds.Height - icon.Height) / 2, icon.Width, icon.Height);
						bounds2.X = Math.Max(bounds2.X, bounds.X);
						bounds2.Y = Math.Max(bounds2.Y, bounds.Y);
						bounds2.Width = Math.Min(bounds2.Width, bounds.Width);
						bounds2.Height = Math.Min(bounds2.Height, bounds.Height);
						e.Graphics.DrawIcon(icon, bounds2);
						e.Handled = true;
					}
					// focus
					if (focused)
						ControlPaint.DrawFocusRectangle(e.Graphics, bounds, SystemColors.ControlText, color);
					// borders
					using (var current = new Pen(this.GridColor))
					{
						e.Graphics.DrawLine(current, bounds.Left, bounds.Bottom, bounds.Right, bounds.Bottom);
						e.Graphics.DrawLine(current, bounds.Right, bounds.Top, bounds.Right, bounds.Bottom);
					}
					e.Handled = true;
				}
				else if (e.RowIndex == -1)
				{
					// Headers: system background, then the text centred in bounds shrunk by
					// headerTextBoundsCorrection.
					e.PaintBackground(e.CellBounds, true);
					var bounds3 = e.CellBounds;
					bounds3.Width += Grid.headerTextBoundsCorrection.X;
					bounds3.Height += Grid.headerTextBoundsCorrection.Y;
					using (var current = new SolidBrush(e.CellStyle.ForeColor))
					{
						e.Graphics.DrawString((String)e.Value, e.CellStyle.Font, current, bounds3, Grid.headerTextFormat);
					}
					e.Handled = true;
				}
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
		}

		/// <summary>
		/// Acts only when the row changes; moving between columns of the same row does nothing.
		/// </summary>
		protected override void OnCurrentCellChanged(EventArgs e)
		{
			try
			{
				base.OnCurrentCellChanged(e);
				// if e.RowIndex == currentRowIndex the changing of column must not be fired.
				if (this.CurrentCell == null || this.CurrentCell.RowIndex == this.currentRowIndex)
					return;
				// Keys are muted while handlers run and restored in finally; during Requery
				// raiseCurrentRowChanged is false, so the event is left to Requery, but
				// currentRowIndex is still updated.
				if (this.CurrentRowChanged != null && this.raiseCurrentRowChanged)
				{
					this.raiseKeyDown = false;
					this.CurrentRowChanged(this, new EventArgs());
				}
				// The old index may point past the end after a reload that returned fewer rows, so
				// it is invalidated only while still in range.
				if (this.currentRowIndex >= 0 && this.currentRowIndex < this.Rows.Count)
					this.InvalidateRow(this.currentRowIndex);
				this.currentRowIndex = this.CurrentCell.RowIndex;
				this.InvalidateRow(this.currentRowIndex);
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
			finally
			{
				this.raiseKeyDown = true;
			}
		}

		/// <summary>
		/// Enter clicks the form's AcceptButton and is always consumed, even with no form or
		/// button, so it never moves down a row.
		/// </summary>
		protected override Boolean ProcessDataGridViewKey(KeyEventArgs e)
		{
			try
			{
				if (e.KeyData == Keys.Return)
				{
					var form = this.FindForm();
					if (form != null)
					{
						if (form.AcceptButton != null)
							form.AcceptButton.PerformClick();
					}
					return true;
				}
				else if (e.KeyCode == Keys.Right && e.Alt && this.CurrentCell != null && this.Columns[this.CurrentCell.ColumnIndex] is IDetailable)
				{
					(this.Columns[this.CurrentCell.ColumnIndex] as IDetailable).DetailValue();
					return true;
				}
				else if (e.KeyCode == Keys.Left && e.Alt && this.SuggestRequested != null)
				{
					this.SuggestRequested(this, new EventArgs());
					return true;
				}
				else if (e.KeyCode == Keys.Up && e.Alt && this.OptionsRequested != null)
				{
					this.OptionsRequested(this, new EventArgs());
					return true;
				}
				return base.ProcessDataGridViewKey(e);
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
			return true;
		}

		protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
		{
			try
			{
				// Ctrl+V is checked before the current cell, so paste is requested even on an
				// empty grid.
				if (keyData == (Keys.V | Keys.Control) && this.PasteRequested != null)
				{
					this.PasteRequested(this, new EventArgs());
					return true;
				}
				if (this.CurrentCell != null)
				{
					// Ctrl+Shift+C copies all rows: visible cell values joined by tabs, rows
					// joined by \n with no trailing break, e.g. two rows of two cells give
					// "a\tb\nc\td". Raw values are used, so option columns copy their integer.
					if (keyData == (Keys.C | Keys.Shift | Keys.Control))
					{
						var text = "";
						foreach (DataGridViewRow row in this.Rows)
						{
							var array = row.Cells.OfType<DataGridViewCell>().Where(x => x.Visible).Select(x => x.Value.ToString()).ToArray();
							text += String.Join("\t", array);
							if (row.Index < this.Rows.Count - 1)
								text += "\n";
						}
						Clipboard.SetDataObject(text, true);
						return true;
					}
					// Ctrl+C copies the raw value of the current cell; passing true keeps the data
					// on the clipboard after the application exits.
					if (keyData == (Keys.C | Keys.Control))
					{
						Clipboard.SetDataObject(this.CurrentCell.Value.ToString(), true);
						return true;
					}
					// Space is passed on as a left click at the cell's origin.
					if (keyData == Keys.Space)
					{
						this.OnCellMouseClick(new DataGridViewCellMouseEventArgs(this.CurrentCell.ColumnIndex, this.CurrentCell.RowIndex, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				ex.ShowError();
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Modal find dialog that searches the grid's current column by formatted value, ignoring
		/// case via ToUpper. OK searches from the top; the middle button searches below the current
		/// row. Neither wraps around, and a miss shows a warning.
		/// </summary>
		private class FindDialogForm : DialogForm
		{
			private static class RegistryKeys
			{
				public const String Root = @"Software\Optimum\Library\Grid\FindDialogForm";
				public const String FindWhat = "FindWhat";
				public const String FindMethod = "FindMethod";
			}

			/// <summary>
			/// Two localized descriptions shared by all FindMethod combos; only the complete-match
			/// text selects exact matching, and any other value means substring matching.
			/// </summary>
			private static DataTable findMethodDataTable;

			static FindDialogForm()
			{
				findMethodDataTable = new DataTable();
				findMethodDataTable.Columns.Add(new DataColumn("Description", typeof(String)));
				var row1 = findMethodDataTable.NewRow();
				row1[0] = Resx.Optimum.Library.Grid.findMethod_PartialMatch;
				findMethodDataTable.Rows.Add(row1);
				var row2 = findMethodDataTable.NewRow();
				row2[0] = Resx.Optimum.Library.Grid.findMethod_CompleteMatch;
				findMethodDataTable.Rows.Add(row2);

			}

			/// <summary>
			/// Restores the last search text and method from the registry, falling back to partial
			/// match when none is stored.
			/// </summary>
			public FindDialogForm(Grid grid) : base(Resx.Optimum.Library.Grid.This, Resx.Optimum.Library.Grid.okButton, Resx.Optimum.Library.Grid.middleButton)
			{
				this.Icon = Icons.Find;
				this.grid = grid;
				this.SuspendLayout();
				this.findWhat = new TextBox(50);
				this.findWhat.Text = RegistryKeys.Root.GetUserRegistryValue(RegistryKeys.FindWhat);
				this.Controls.Add(new Entry(Resx.Optimum.Library.Grid.findWhat, this.findWhat));
				this.findMethod = new FindMethod();
				this.findMethod.Value = RegistryKeys.Root.GetUserRegistryValue(RegistryKeys.FindMethod);
				if (!this.findMethod.HasValue)
					this.findMethod.Value = Resx.Optimum.Library.Grid.findMethod_PartialMatch;
				this.Controls.Add(new Entry(Resx.Optimum.Library.Grid.findMethod, this.findMethod));
				this.ResumeLayout();
			}

			private Grid grid;
			private TextBox findWhat;
			private ComboBox<String> findMethod;

			private class FindMethod : ComboBox<String>
			{
				public FindMethod() : base(new Int32[] { 15 }, findMethodDataTable)
				{
				}
			}

			/// <summary>
			/// Stores the text and method when closing, so the next dialog starts with them.
			/// </summary>
			protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
			{
				try
				{
					this.OnClosed(e);
					RegistryKeys.Root.SetUserRegistryValue(RegistryKeys.FindWhat, this.findWhat.Text);
					RegistryKeys.Root.SetUserRegistryValue(RegistryKeys.FindMethod, this.findMethod.Text);
				}
				catch (Exception ex)
				{
					ex.ShowError();
				}
			}

			/// <summary>
			/// Setting DialogResult to None keeps the modal dialog open after a search. E.g. "ab"
			/// matches "Tab" in partial mode but needs "AB" in complete mode.
			/// </summary>
			protected override void ProcessOkButtonClick()
			{
				var currentCell = this.grid.CurrentCell;
				this.DialogResult = DialogResult.None;
				var row = this.findMethod.Value == Resx.Optimum.Library.Grid.findMethod_CompleteMatch
				          ? this.grid.Rows.OfType<DataGridViewRow>().FirstOrDefault(x => x.Cells[currentCell.ColumnIndex].FormattedValue.ToString().ToUpper() == this.findWhat.Text.ToUpper())
				          : this.grid.Rows.OfType<DataGridViewRow>().FirstOrDefault(x => x.Cells[currentCell.ColumnIndex].FormattedValue.ToString().ToUpper().Contains(this.findWhat.Text.ToUpper()));
				if (row != null)
				{
					// On a hit, the current cell moves to the found row in the same column and
					// focus goes to the middle button, so pressing it finds the next match.
					this.grid.CurrentCell = this.grid[currentCell.ColumnIndex, row.Index];
					this.MiddleButton.SelectControl();
					return;
				}
				Resx.Optimum.Library.Grid.xRecordDoesNotExist.ShowWarningInformation();
			}

			protected override void ProcessMiddleButtonClick()
			{
				// Skip(RowIndex + 1) starts just below the current row, e.g. from row 4 when row 3
				// is current.
				var currentCell = this.grid.CurrentCell;
				this.ValidateOkButtonClick();
				var row = this.findMethod.Value == Resx.Optimum.Library.Grid.findMethod_CompleteMatch
				          ? this.grid.Rows.OfType<DataGridViewRow>().Skip(currentCell.RowIndex + 1).FirstOrDefault(x => x.Cells[currentCell.ColumnIndex].FormattedValue.ToString().ToUpper() == this.findWhat.Text.ToUpper())
				          : this.grid.Rows.OfType<DataGridViewRow>().Skip(currentCell.RowIndex + 1).FirstOrDefault(x => x.Cells[currentCell.ColumnIndex].FormattedValue.ToString().ToUpper().Contains(this.findWhat.Text.ToUpper()));
				if (row != null)
				{
					this.grid.CurrentCell = this.grid[currentCell.ColumnIndex, row.Index];
					this.MiddleButton.SelectControl();
					return;
				}
				Resx.Optimum.Library.Grid.xRecordDoesNotExist.ShowWarningInformation();
			}
		}

		/// <summary>
		/// Only valid in server mode; stores the batch and loads it at once. The string overload
		/// wraps one statement into a one-item batch.
		/// </summary>
		public void SetSql(List<String> sqlBatch)
		{
			if (this.Server == null)
				throw new Exception("Server == null");
			this.sqlBatch = sqlBatch;
			this.Requery();
		}

		public void SetSql(String sql)
		{
			this.SetSql(new List<String> { sql });
		}

		/// <summary>
		/// Saves the first displayed cell and the current cell, reloads, then restores both,
		/// clamped to the new row count: a current row of 9 becomes 4 when five rows come back. Key
		/// and row events are muted during the reload, then CurrentRowChanged and Requeried fire
		/// once each.
		/// </summary>
		public void Requery()
		{
			var firstDisplayedRowIndex = -1;
			var firstDisplayedColumnIndex = -1;
			var currentRowIndex = -1;
			var currentColumnIndex = -1;
			try
			{
				if (this.sqlBatch == null)
					return;
				this.raiseKeyDown = false;
				this.raiseCurrentRowChanged = false;
				if (this.CurrentCell != null && this.FirstDisplayedCell != null)
				{
					firstDisplayedRowIndex = this.FirstDisplayedCell.RowIndex;
					firstDisplayedColumnIndex = this.FirstDisplayedCell.ColumnIndex;
					currentRowIndex = this.CurrentCell.RowIndex;
					currentColumnIndex = this.CurrentCell.ColumnIndex;
				}
				var dt = this.Server.GetDataTable(this.sqlBatch);
				// in order to prevent the unwanted appearance of '--' in status strip position (in case of an adding), the 
				// DataSource of the binding-source must be assigned before than the data-table (strange)
				if (this.dataTable != null && this.dataTable.Rows.Count < dt.Rows.Count)
				{
					this.dataTable = dt;
					this.DataSource = dt;
				}
				else
				{
					this.DataSource = dt;
					this.dataTable = dt;
				}
				// Restores only when a position was saved before the reload and the grid still has
				// a current cell.
				if (this.CurrentCell != null && this.FirstDisplayedCell != null && currentRowIndex != -1 && firstDisplayedRowIndex != -1)
				{
					if (firstDisplayedRowIndex > this.Rows.Count - 1)
						this.FirstDisplayedCell = this[firstDisplayedColumnIndex, this.Rows.Count - 1];
					else
						this.FirstDisplayedCell = this[firstDisplayedColumnIndex, firstDisplayedRowIndex];
					if (currentRowIndex > this.Rows.Count - 1)
						this.CurrentCell = this[currentColumnIndex, this.Rows.Count - 1];
					else
						this.CurrentCell = this[currentColumnIndex, currentRowIndex];
				}
				if (this.CurrentRowChanged != null)
					this.CurrentRowChanged(this, new EventArgs());
				if (this.Requeried != null)
					this.Requeried(this, new EventArgs());
				// New rows lose the hover style, so the detailable cell under the mouse gets it
				// back.
				var point = this.PointToClient(Control.MousePosition);
				var hitTestInfo = this.HitTest(point.X, point.Y);
				if (hitTestInfo.Type != DataGridViewHitTestType.Cell || !(this.Columns[hitTestInfo.ColumnIndex] is IDetailable))
					return;
				this[hitTestInfo.ColumnIndex, hitTestInfo.RowIndex].Style = this.detailableCellStyle;
			}
			finally
			{
				this.raiseKeyDown = true;
				this.raiseCurrentRowChanged = true;
			}
		}

		/// <summary>
		/// Used by GetPreferredSize when MinVisibleRowCount is 0.
		/// </summary>
		private const Int32 defaultMinVisibleRowCount = 10;
		private Int32 minVisibleRowCount;
		public Int32 MinVisibleRowCount
		{
			get { return this.minVisibleRowCount; }
			set
			{
				if (value < 0)
					throw new Exception("value < 0");
				this.minVisibleRowCount = value;
			}
		}

		private String minVisibleColumnName;
		/// <summary>
		/// A name sets the column count to that column's index plus one, so the preferred width
		/// covers columns up to and including it; it is looked up through the indexer, so it must
		/// name an existing GridColumn. An empty name clears both.
		/// </summary>
		public String MinVisibleColumnName
		{
			get { return this.minVisibleColumnName; }
			set
			{
				if (value.HasValue())
				{
					this.minVisibleColumnCount = this[value].Index + 1;
					this.minVisibleColumnName = value;
				}
				else
				{
					this.minVisibleColumnCount = 0;
					this.minVisibleColumnName = null;
				}
			}
		}

		private Int32 minVisibleColumnCount;
		public Int32 MinVisibleColumnCount
		{
			get { return this.minVisibleColumnCount; }
		}

		/// <summary>
		/// Horizontal growth is allowed only once a minimum visible column is set.
		/// </summary>
		public Boolean HCanGrow
		{
			get { return this.MinVisibleColumnCount != 0; }
		}

		private Boolean vCanGrow = true;
		public Boolean VCanGrow
		{
			get { return this.vCanGrow; }
			set { this.vCanGrow = value; }
		}

		private Int32 hGrowth;
		/// <summary>
		/// Extra pixels added to the preferred width; negatives are rejected and each change
		/// triggers layout. VGrowth does the same for height.
		/// </summary>
		public Int32 HGrowth
		{
			get { return this.hGrowth; }
			set
			{
				if (value < 0)
					throw new Exception("value < 0");
				this.hGrowth = value;
				this.PerformLayout();
			}
		}

		private Int32 vGrowth;
		public Int32 VGrowth
		{
			get { return this.vGrowth; }
			set
			{
				if (value < 0)
					throw new Exception("value < 0");
				this.vGrowth = value;
				this.PerformLayout();
			}
		}

		/// <summary>
		/// Ignores proposedSize. Height is row height times the minimum row count plus VGrowth,
		/// headers not counted: 25-pixel rows with no minimum give 250. Width sums visible widths
		/// of the first MinVisibleColumnCount columns, or all columns, plus HGrowth, both borders,
		/// 1 and the scroll bar width.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			var columns = this.Columns.OfType<GridColumn>();
			var height = (this.MinVisibleRowCount != 0 ? this.RowTemplate.Height * this.MinVisibleRowCount : this.RowTemplate.Height * defaultMinVisibleRowCount) + this.VGrowth;
			return new Size(this.MinVisibleColumnCount != 0
							? columns.Take(this.MinVisibleColumnCount).Where(x => x.Visible).Sum(x => x.Width) + this.HGrowth + SystemInformation.BorderSize.Width * 2 + 1 + SystemInformation.VerticalScrollBarWidth
							: columns.Where(x => x.Visible).Sum(x => x.Width) + this.HGrowth + SystemInformation.BorderSize.Width * 2 + 1 + SystemInformation.VerticalScrollBarWidth,
							height);
		}

		/// <summary>
		/// noRecords is assigned only in the constructor body, so layout calls before that find it
		/// null and are ignored.
		/// </summary>
		private void LayoutNoRecords()
		{
			if (this.noRecords == null)
				return;
			this.noRecords.Size = this.noRecords.PreferredSize;
			// Centres the label in the client area below the headers, using half the free space
			// and then moving down by the header height.
			var location = (Point)(this.ClientSize - new Size(0, this.ColumnHeadersHeight) - this.noRecords.Size).Multiply(.5);
			location.Y += this.ColumnHeadersHeight;
			// If the label would not fit entirely inside, it is moved below the bottom edge, out
			// of sight.
			if (location.Y > this.ColumnHeadersHeight && 
				location.Y + this.noRecords.Height < this.ClientRectangle.Bottom && 
				location.X > this.ClientRectangle.Left && 
				location.X + this.noRecords.Width < this.ClientRectangle.Right)
				this.noRecords.Location = location;
			else
				this.noRecords.Top = this.Height + 1;
		}

		/// <summary>
		/// Does nothing when there are no rows; the dialog searches the column of the grid's
		/// current cell.
		/// </summary>
		public void Find()
		{
			if (this.RowCount == 0)
				return;
			new Grid.FindDialogForm(this).ShowDialog();
		}
	}
}
