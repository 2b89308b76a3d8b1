using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LantaVio;

public partial class DataManagement_MngGnrQstDocuments : DtMngPage
{
    /// <summary>
    /// Runs on every request, so the error cell starts hidden and the list query is set before
    /// binding.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Susitvarkom pranešimų, įspėjimų ir t.t. lentelę
        tdError.Visible = false;

        // Inicializuojam duomenų šaltinį
        dtSrcQstDocuments.SetSql(SQLMain());
    }


    /// <summary>
    /// Deletes the Documents row whose id is in the clicked button's CommandArgument and binds the
    /// list again. Any failure shows its message in the error cell.
    /// </summary>
    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            // Paimam ištrinamo įrašo ID
            string id = (sender as ImageButton).CommandArgument;

            // Ištrinam iš lentelės
            DbServer.Main.Execute(SQLDelete(id));
            
            // Inicializuojam duomenų šaltinį
            rQstDocuments.DataBind();
        }
        catch (Exception ex)
        {
            // Parodom pranešimą apie klaidą
            tdError.Visible = true;
            tdError.InnerText = ex.Message;
        }
    }



    /// <summary>
    /// SQL tekstas sąrašo išrinkimui duomenų iš duomenų bazės
    /// </summary>
    /// <returns>SQL tekstas</returns>
    private string SQLMain()
    {
        // Lists only documents whose form file name contains one of the four page names, the same
        // set offered in QuestionariesEdit. No comes from Documents through the join on Id.
        return @"
            select vwAllDocuments.Id, vwAllDocuments.DocCode, vwAllDocuments.Description, vwAllDocuments.DocGroupId, Documents.No No
            from vwAllDocuments
	            join Documents on Documents.Id = vwAllDocuments.Id
            where ((PATINDEX('%Questionaries.aspx%', vwAllDocuments.WebFrmFlName) > 0)
OR (PATINDEX('%CstBsnInfo.aspx%', vwAllDocuments.WebFrmFlName) > 0) 
OR (PATINDEX('%PsbDoAdtEstimations.aspx%', vwAllDocuments.WebFrmFlName) > 0)
OR (PATINDEX('%IntCstData.aspx%', vwAllDocuments.WebFrmFlName) > 0)
) 
            order by Sort
        ";
    }


    /// <summary>
    /// SQL tekstas įrašo ištrynimui iš duomenų bazės
    /// </summary>
    /// <param name="id">Ištrinamo įrašo ID</param>
    /// <returns>SQL tekstas</returns>
    private string SQLDelete(string id)
    {
        return string.Format("delete Documents WHERE Id = {0}", Quote(id));
    }


    /// <summary>
    /// Reikšmė SQL tekstui kaip eilutė kabutėse
    /// </summary>
    /// <param name="value">Reikšmė</param>
    /// <returns>Reikšmė kabutėse</returns>
    private static string Quote(string value)
    {
        // Doubles single quotes and wraps the value, e.g. a'b becomes 'a''b'; null becomes ''.
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }
    
}
