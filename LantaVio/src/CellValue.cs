using System;

namespace LantaVio
{
    /// <summary>
    /// New text of one cell of a page, by the cell's index.
    /// </summary>
    [Serializable]
    public class CellValue
    {
        public int Cell { get; set; }
        public string Value { get; set; }
    }
}
