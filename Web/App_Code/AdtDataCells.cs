/*
 * Looks up cell-value functions by name and returns them for later calls. The constructor maps six
 * names to methods, and CalcCellValue hands back the delegate named by attributes.CallFunction
 * without calling it. Each of those methods runs the same Settings query through DbServer.Main.
 * Each returns one column of the first row as text, or an empty string when the table has no rows.
 */
using System.Collections.Generic;
using LantaVio;

public class AdtDataCells : IFieldRefresh
{
    /// <summary>
    /// The default string comparer is used, so keys match only on exact, case-sensitive names.
    /// </summary>
    private Dictionary<string, CalcCellValue> listValueFunctions;

    public AdtDataCells()
    {
        listValueFunctions = new Dictionary<string, CalcCellValue>()
        {
            { "getCmpName", getCmpName },
            { "getClnCmpName", getClnCmpName },
            { "getTask", getTask },
            { "getYear", getYear },
            { "getFileNo", getFileNo },
            { "getStatus", getStatus },
        };
    }

    public CalcCellValue CalcCellValue(CellAttributes attributes)
    {
        // The indexer throws KeyNotFoundException when CallFunction is not one of the six
        // registered names.
        return listValueFunctions[attributes.CallFunction];
    }

    public string getCmpName(CellAttributes attributes)
    {
        // The query is run again on every call with no caching, so filling six cells costs six
        // round trips.
        var dtHeader = DbServer.Main.GetDataTable(SQLDBHeader);
        if (dtHeader.Rows.Count > 0)
            return dtHeader.Rows[0]["AdtCmpName"].ToString();
        return "";
    }
    public string getClnCmpName(CellAttributes attributes)
    {
        var dtHeader = DbServer.Main.GetDataTable(SQLDBHeader);
        if (dtHeader.Rows.Count > 0)
            return dtHeader.Rows[0]["ClnCmpName"].ToString();
        return "";
    }
    public string getTask(CellAttributes attributes)
    {
        var dtHeader = DbServer.Main.GetDataTable(SQLDBHeader);
        if (dtHeader.Rows.Count > 0)
            return dtHeader.Rows[0]["Task"].ToString();
        return "";
    }
    public string getYear(CellAttributes attributes)
    {
        var dtHeader = DbServer.Main.GetDataTable(SQLDBHeader);
        if (dtHeader.Rows.Count > 0)
            return dtHeader.Rows[0]["Year"].ToString();
        return "";
    }
    public string getFileNo(CellAttributes attributes)
    {
        var dtHeader = DbServer.Main.GetDataTable(SQLDBHeader);
        if (dtHeader.Rows.Count > 0)
            return dtHeader.Rows[0]["FileNo"].ToString();
        return "";
    }
    public string getStatus(CellAttributes attributes)
    {
        var dtHeader = DbServer.Main.GetDataTable(SQLDBHeader);
        if (dtHeader.Rows.Count > 0)
            return dtHeader.Rows[0]["Status"].ToString();
        return "";
    }
    private string SQLDBHeader
    {
        get
        {
            // The CASE has no ELSE, so a status outside 0 to 2 yields NULL. DBNull.ToString() then
            // gives an empty string.
            return @"
                    select Id, AdtCmpName, ClnCmpName, Task, FileNo, Year,
                    case status 
		                when 0 then 'Ruošiama naudojimui' 
		                when 1 then 'Paruošta naudojimui' 
		                when 2 then 'Uždaryta' 
	                end Status
                    from Settings
                ";
        }
    }
}
