using System;
using LantaVio;

/// <summary>
/// The audit file's data and its licence: the file's settings as cells that AdtDataCells reads back
/// after an edit; the licence is saved by the page's script through CommonService.
/// </summary>
public partial class DataManagement_AdtData : DtMngPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            CellsData = new AdtDataCells();
            dtSrcAdtData.SetSql(@"
                select Id, AdtCmpName, ClnCmpName, Task, Year, FileNo, Status,
                    case Status when 0 then 'Ruošiama naudojimui' when 1 then 'Paruošta naudojimui' when 2 then 'Uždaryta' end StatusText
                from Settings");
        }
    }
}
