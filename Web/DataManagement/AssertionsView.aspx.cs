/*
 * Lists Assertions with long descriptions shortened, and deletes a row by the id on its clicked
 * button, rebinding the list afterward. Errors appear in a cell that is hidden again on each
 * request.
 */
using System;
using LantaVio;

public partial class DataManagement_AssertionsView : DtMngPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        tdError.Visible = false;
        dtSrcAssertions.SetSql(SQLMain());

    }
   
    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            // A non-numeric CommandArgument fails in int.Parse inside SQLDelete and is reported in
            // the error cell.
            string selectedId = (sender as System.Web.UI.WebControls.ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(selectedId));
            rAssertions.DataBind();
        }
        catch (Exception ex)
        {
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }


    /////////////////////////////////////////////////////////////////  SQLs  
   
    #region SQLs
    private string SQLMain()
    {
        string Msa =
            string.Format
            (@"
            select Id, left(Description, 60) + case when len(Description) > 60 then '...' else '' end as Description, MtdReference
            from Assertions
        ");
        return Msa;
    }   
    private string SQLDelete(string id)
    {
        string Msa =
            string.Format
            (@"delete from Assertions where Id = {0}",
             int.Parse(id)
             );
        return Msa;
    }   
    #endregion
}
