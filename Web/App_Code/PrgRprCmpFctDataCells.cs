using Expander;

/// <summary>
/// Cells of the company's factual data page: the balance and profit report's part totals and its
/// tree of lines, whose query the page asks for as SQLMainItems.
/// </summary>
public class PrgRprCmpFctDataCells : BlnPrfReportCells
{
    public static string SQLMainItems(Tree expandedNodes, int type)
    {
        return SqlItem(expandedNodes, type);
    }
}
