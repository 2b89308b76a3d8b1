/*
 * Resolves two column names against a grid into an inclusive range of column indexes. The names
 * and indexes are checked and captured once in the constructor and are only read afterwards.
 */
using System;

namespace Optimum.Library
{
    public class ColumnSpan
    {
        private int startIndex;
        private int endIndex;
        private string startColumnName;
        private string endColumnName;

        public string StartColumnName { get { return startColumnName; } }
        public string EndColumnName { get { return endColumnName; } }
        public int StartIndex { get { return startIndex; } }
        public int EndIndex { get { return endIndex; } }

        public ColumnSpan(Grid grid, string startColumnName, string endColumnName)
        {
            if (grid == null)
                throw new ArgumentNullException("grid");
            if (!startColumnName.HasValue())
                throw new ArgumentNullException("startColumnName");
            if (!endColumnName.HasValue())
                throw new ArgumentNullException("endColumnName");

            this.startColumnName = startColumnName;
            this.endColumnName = endColumnName;
            // The indexes are looked up now and stored, so later reads of StartIndex and EndIndex
            // do not consult the grid again.
            startIndex = grid[startColumnName].Index;
            endIndex = grid[endColumnName].Index;
            // Equal indexes are accepted and give a one-column span, which is how GridExtender
            // covers columns that no span covers.
            if (startIndex > endIndex)
                throw new ArgumentException("startIndex > endIndex");
        }
    }
}
