/*
 * Builds a horizontal strip of panels that line up under a grid's columns, so editors can sit
 * beneath the columns they belong to. The constructor adds panels in column order: one per given
 * span, one single-column panel for each column no span covers, and a terminal panel last. Each
 * panel works out its preferred width from the grid's column widths and margins. Callers reach a
 * panel by column name through the indexer, and IEditor controls added to a column panel are
 * docked to fill it.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Optimum.Library
{
    public class GridExtender : Panel
    {
        private Grid grid;
        private ColumnSpan[] columnSpans;
        private int availableColumnCount;

        public Panel this[string columnName]
        {
            get
            {
                var columnIndex = grid[columnName].Index;
                // Finds the panel whose inclusive span contains the column's index. For example, a
                // panel spanning indexes 1 to 3 answers for the column at index 2. A column beyond
                // the panels that were built finds no panel and throws.
                return (from x in Controls.OfType<ColumnPanel>() where x.ColumnSpan.StartIndex <= columnIndex && columnIndex <= x.ColumnSpan.EndIndex select x).FirstOrDefault()
                    ?? throw new Exception("Column panel for columnName does not exist.");
            }
        }

        /// <summary>
        /// The constructor adds exactly one terminal panel, as the last control, so First finds it
        /// once construction has finished.
        /// </summary>
        public Panel TerminalPanel => Controls.OfType<ATerminalPanel>().First();

        public GridExtender(Grid grid) : this(grid, new ColumnSpan[0])
        {
        }

        public GridExtender(Grid grid, ColumnSpan[] columnSpans) : base(new HLayoutEngine())
        {
            if (grid == null)
                throw new ArgumentNullException("grid");
            if (columnSpans == null)
                throw new ArgumentNullException("columnSpans");

            this.grid = grid;
            this.columnSpans = columnSpans;
            // A zero MinVisibleColumnCount means every column gets a panel; otherwise only the
            // leading ones do. For example, with 8 columns and a minimum of 5, panels cover
            // indexes 0 to 4.
            availableColumnCount = grid.MinVisibleColumnCount == 0 ? grid.ColumnCount : grid.MinVisibleColumnCount;
            if (columnSpans.Any(x => x.StartIndex < 0 || x.EndIndex > availableColumnCount))
                throw new ArgumentException("columnSpans.Any(x => x.StartIndex < 0 || x.EndIndex > availableColumnCount)");

            // Walking indexes left to right adds panels in column order. For 5 columns and one
            // span 1..2, the panels are [0], [1..2], [3], [4], then the terminal panel. Index 2 is
            // skipped because it lies inside a span that started earlier.
            for (int i = 0; i < availableColumnCount; i++)
            {
                // If several spans start at the same index, only the first of them gets a panel.
                if (columnSpans.Any(x => x.StartIndex == i))
                    Controls.Add(new ColumnPanel(columnSpans.First(x => x.StartIndex == i)));
                else if(!columnSpans.Any(x=>x.StartIndex<=i && i<=x.EndIndex))
                    Controls.Add(new ColumnPanel(new ColumnSpan(grid, grid.Columns[i].Name, grid.Columns[i].Name)));
            }
            Controls.Add(new ATerminalPanel());
        }

        /// <summary>
        /// Holds one span and lays out its children with a vertical layout engine.
        /// </summary>
        private class ColumnPanel : Panel
        {
            private ColumnSpan columnSpan;

            public ColumnSpan ColumnSpan => columnSpan;

            public ColumnPanel(ColumnSpan columnSpan) :base(new VLayoutEngine())
            {
                this.columnSpan = columnSpan;
            }

            protected override void OnControlAdded(ControlEventArgs e)
            {
                try
                {
                    base.OnControlAdded(e);

                    // Only editors are made to fill the panel; other controls keep their own
                    // docking.
                    if(!(e.Control is IEditor))
                        return;

                    e.Control.Dock = DockStyle.Fill;
                }
                catch(Exception ex)
                {
                    // An exception is shown to the user instead of escaping the control-added
                    // event.
                    ex.ShowError();
                }
            }

            /// <summary>
            /// Requires the parent to be a GridExtender, because the width is taken from its grid.
            /// The width is the sum of the column widths in the span; a span 1..2 with widths 80
            /// and 60 gives 140. A span starting at index 0 also adds the grid's left margin and
            /// the border width. The height comes from the base layout.
            /// </summary>
            public override Size GetPreferredSize(Size proposedSize)
            {
                var p = (Parent as GridExtender);
                var size = Size.Empty;
                size.Height = base.GetPreferredSize(proposedSize).Height;
                if (columnSpan.StartIndex == 0)
                    size.Width += p.grid.Margin.Left + SystemInformation.BorderSize.Width;
                for (int i = columnSpan.StartIndex; i <= columnSpan.EndIndex; i++)
                    size.Width += p.grid.Columns[i].Width;
                return size;
            }
        }

        private class ATerminalPanel : Panel
        {
            public ATerminalPanel() : base(new VLayoutEngine())
            {

            }

            public override Size GetPreferredSize(Size proposedSize)
            {
                var p = (Parent as GridExtender);
                var size = Size.Empty;
                size.Height = base.GetPreferredSize(proposedSize).Height;
                // Width reserves room for the grid's vertical scroll bar, border and right margin,
                // plus one pixel; the height comes from the child layout.
                size.Width = 1 + SystemInformation.VerticalScrollBarWidth + SystemInformation.BorderSize.Width +p.grid.Margin.Right;
                return size;
            }
        }

        public class TotalLabel : Label
        {
            /// <summary>
            /// Docked to the right; its text comes from the library resources, and the flag is
            /// passed to Compact.
            /// </summary>
            public TotalLabel(bool compact) : base(Resx.Optimum.Library.GridExtender.totalLabel)
            {
                Dock = DockStyle.Right;
                Compact = compact;
            }
        }
    }
}
