using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LantaVio;

public partial class DataManagement_AdtFieldsControlQuestionsView : DtMngPage
{
    /// <summary>
    /// Runs on every request, so the error cell starts hidden and the list query is set again
    /// before the repeater binds.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Susitvarkom pranešimų, įspėjimų ir t.t. lentelę
        tdError.Visible = false;

        // Inicializuojam duomenų šaltinį
        dtSrcAdtFieldsControlQuestions.SetSql(SQLMain());
    }


    /// <summary>
    /// The row id comes from the CommandArgument of the clicked ImageButton. After the delete the
    /// repeater is bound again so the removed row disappears, and any failure shows its message in
    /// the error cell.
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
            rAdtFieldsControlQuestions.DataBind();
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
        return @"
            select Id,  Description
            from AdtPrgSmmTypes        
        ";
    }


    /// <summary>
    /// SQL tekstas įrašo ištrynimui iš duomenų bazės
    /// </summary>
    /// <param name="id">Ištrinamo įrašo ID</param>
    /// <returns>SQL tekstas</returns>
    private string SQLDelete(string id)
    {
        return string.Format("delete AdtPrgSmmTypes where Id = {0}", Quote(id));
    }


    /// <summary>
    /// Reikšmė SQL tekstui kaip eilutė kabutėse
    /// </summary>
    /// <param name="value">Reikšmė</param>
    /// <returns>Reikšmė kabutėse</returns>
    private static string Quote(string value)
    {
        // Doubles single quotes and wraps the value in quotes, e.g. a'b becomes 'a''b'; null
        // becomes ''.
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }
}
