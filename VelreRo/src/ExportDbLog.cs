/*
 * Report dialog listing off-line export entries that were not exported because the matching data
 * was edited in the original database after the off-line import.
 */
using Optimum.Library;
using System.Windows.Forms;
using System.Data;
using Label = Optimum.Library.Label;

namespace VelreRo
{
	class ExportDbLog: DialogForm
	{
		public ExportDbLog(DataTable table) : base("OFF-LINE bylos eksportavimo ataskaita")
		{
			this.SuspendLayout();
			var label = new Label("Žemiau pateikti duomenys nebuvo eksportuoti, nes po OFF-LINE bylos importavimo atitinkami duomenys buvo koreguoti bylos originale.");
			this.Controls.Add(label);
			// The grid is built without a server, so its rows come only from the given table,
			// whose columns must be named DocCode, DocDescription, DtTime and Value.
			var grid = new Grid(null);
			grid.Columns.Add(new GridColumn("ADD Nr.", "DocCode", 10, HorizontalAlignment.Left));
			grid.Columns.Add(new GridColumn("ADD pavadinimas", "DocDescription", 100, HorizontalAlignment.Left));
			grid.Columns.Add(new GridColumn("Įrašo data ir laikas", "DtTime", 15, HorizontalAlignment.Left));
			grid.Columns.Add(new GridColumn("Įrašas", "Value", 100, HorizontalAlignment.Left));
			grid.DataSource = table;
			grid.MinVisibleRowCount = 20;
			this.Controls.Add(grid);
			this.ResumeLayout();
		}
	}
}
