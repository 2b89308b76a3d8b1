using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LantaVio;

public partial class DataManagement_QuestionariesEdit : DtMngPage
{
    #region Lokalūs kintamieji

    // Redaguojamo įrašo id
    private string id = "";

    #endregion


    #region Puslapio ir formos įvykių apdorojimai

    /// <summary>
    /// Puslapio įkrovimas
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        Form.DefaultFocus = txtNo.ClientID;
        Form.DefaultButton = btnSubmit.UniqueID;

        // Inicializuojam duomenų šaltinius
        dtSrcQuestionariesFilter.SetSql(SQLDocument());

        // The questionnaire chosen in the list filter is kept in session; an edited record's own
        // questionnaire takes its place. It limits the parent list to that questionnaire and is
        // preselected here. Without it, "null" is passed, the anchor condition DocumentId = null
        // matches no row, and only the blank entry is offered.
        string documentId = Request.QueryString["id"] != null ? RecordDocumentId(Request.QueryString["id"]) : Session["QuestionariesFilterSelectedValue"] as string;
        if (documentId != null && documentId != "null")
        {
            dtSrcQuestionaries.SetSql(SQLParent(documentId));
            if (!IsPostBack)
                ddlQuestionariesDocuments.SelectedValue = documentId;
        }
        else dtSrcQuestionaries.SetSql(SQLParent("null"));

        // With an id in the query string the page edits that record; otherwise id stays "" and
        // SubmitClicked inserts.
        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];
            // Loads only on the first request, so a postback keeps the user's input.
            if (!IsPostBack)
            {
                FillFormWithData();
            }
        }
    }


    /// <summary>
    /// Duomenų užkrovimas į formą
    /// </summary>
    protected void FillFormWithData()
    {
        if (id != "")
        {
            DataTable dt = DbServer.Main.GetDataTable(SQLMain(id));
            if (dt.Rows.Count > 0)
            {
                txtNo.Text = dt.Rows[0]["No"].ToString();
                txtDescription.Text = dt.Rows[0]["Question"].ToString();
                // A null ParentId gives "", which selects the blank first entry.
                ddlParentId.SelectedValue = dt.Rows[0]["ParentId"].ToString();
                cbGroup.Checked = (bool)dt.Rows[0]["Group"];
                cbGroup.Enabled = false;
                // Groups keep the MtdReference box disabled, because they are saved with null
                // there.
                if ((bool)dt.Rows[0]["Group"]) txtMtdReference.Enabled = false;
                txtMtdReference.Text = dt.Rows[0]["MtdReference"].ToString();

            }
        }
    }

    /// <summary>
    /// Pasirinkus išsaugoti duomenis
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void SubmitClicked(object sender, EventArgs e)
    {
        try
        {
            // Patikrinimai
            bool fl = false;
            string docId = "";
            // Each failed check overwrites the message. The questionnaire check runs last, so its
            // message wins when several checks fail.
            if (txtDescription.Text == "")
                fl = ShowMessage("Nenurodytas klausimas.");
            if (txtNo.Text == "")
                fl = ShowMessage("Nenurodytas numeris.");
            if (ddlQuestionariesDocuments.SelectedValue == "")
                fl = ShowMessage("Nenurodytas klausimynas.");
            
            if (!fl)
            {

                // Only top-level rows carry the questionnaire. A record with a parent gets
                // DocumentId null and belongs to the questionnaire through its parent chain. This
                // matches SQLParent, which filters DocumentId on root rows only. The first
                // condition always holds here, because an empty questionnaire already failed
                // validation.
                if (ddlQuestionariesDocuments.SelectedValue != "" && ddlParentId.SelectedValue != "") docId = "null";
                else docId = ddlQuestionariesDocuments.SelectedValue;

                // For groups MtdReference is sent as "", which SQLInsert and SQLUpdate turn into
                // null.
                if (id == "")
                    DbServer.Main.Execute(
                        SQLInsert(ddlParentId.SelectedValue, docId, txtNo.Text, (cbGroup.Checked) ? "1" : "0", txtDescription.Text, (cbGroup.Checked) ? "" : txtMtdReference.Text)
                    );
                else
                    DbServer.Main.Execute(
                        SQLUpdate(id, ddlParentId.SelectedValue, docId, txtNo.Text, (cbGroup.Checked) ? "1" : "0", txtDescription.Text, (cbGroup.Checked) ? "" : txtMtdReference.Text)
                    );

                Response.Redirect("QuestionariesView.aspx");
            }
        }
        catch (Exception ex)
        {
            myErrMsg.Text = ex.Message;
        }
    }


    /// <summary>
    /// Pasirinkus atšaukti
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CancelClicked(object sender, EventArgs e)
    {
        Response.Redirect("QuestionariesView.aspx");
    }


    /// <summary>
    /// Mirrors the rule in FillFormWithData: groups have no MtdReference.
    /// </summary>
    protected void cbGroup_CheckedChanged(object sender, EventArgs e)
    {
        if ((sender as CheckBox).Checked) 
        {
            txtMtdReference.Enabled = false;
            return;
        }
        txtMtdReference.Enabled = true;
    }

    #endregion


    #region Metodai

    /// <summary>
    /// Funkcija pranešimo išvedimui
    /// </summary>
    /// <param name="msg">Pranešimo tekstas</param>
    /// <returns></returns>
    private bool ShowMessage(string msg)
    {
        myErrMsg.Text = msg;
        return true;
    }


    /// <summary>
    /// Reikšmė SQL tekstui kaip eilutė kabutėse
    /// </summary>
    /// <param name="value">Reikšmė</param>
    /// <returns>Reikšmė kabutėse</returns>
    private static string Quote(string value)
    {
        return "'" + (value ?? "").Replace("'", "''") + "'";
    }

    #endregion


    #region SQL tekstai

    /// <summary>
    /// SQL tekstas įrašo išrinkimui iš duomenų bazės
    /// </summary>
    /// <param name="id">Išrenkamo įrašo ID</param>
    /// <returns>SQL tekstas</returns>
    private string SQLMain(string id)
    {
        // An empty id is sent as null, so the query returns no rows.
        return string.Format(@"
                    select Id, ParentId, DocumentId, No, Question, [Group], MtdReference
                    from Questionaries
                    where Id = {0}
                ", id == "" ? "null" : Quote(id));
    }


    /// <summary>
    /// The questionnaire of a record: the DocumentId of its top-level ancestor, or null.
    /// </summary>
    private static string RecordDocumentId(string id)
    {
        SqlCommand command = new SqlCommand(@"
                    with Ancestors(ParentId, DocumentId)
                    as
                    (
                        select ParentId, DocumentId from Questionaries where Id = @Id
                        union all
                        select T1.ParentId, T1.DocumentId from Questionaries as T1 inner join Ancestors as T2 on T1.Id = T2.ParentId
                    )
                    select convert(varchar(max), DocumentId) from Ancestors where ParentId is null
                ");
        command.Parameters.AddWithValue("@Id", Convert.ToInt32(id));
        DataTable dt = DbServer.Main.GetDataTable(command);
        return dt.Rows.Count > 0 && dt.Rows[0][0] != DBNull.Value ? (string)dt.Rows[0][0] : null;
    }


    /// <summary> 
    /// SQL tekstas klausimynų dokumentų išrinkimui iš duomenų bazės
    /// </summary>
    /// <returns>SQL tekstas</returns>
    private string SQLDocument()
    {
        // Lists non-group documents whose form file name contains one of the four page names. The
        // display text is the code plus up to 60 characters of description. The blank row, with
        // Sort and DocCode '0', comes first.
        return @"
                with DocGroupsTree(Id, ParentId, No, Description, Level, Sort)
                as
                (	
	                select Id, ParentId, convert(varchar(max), [No]), Description, 0 as Level,
	                convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) Sort
	                from DocGroups
	                where ParentId is null
                	
	                union all

	                select T1.Id, T1.ParentId, convert(varchar(max), T2.No) + '.' + convert(varchar(max), T1.No), T1.Description, T2.Level + 1,
	                convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                from DocGroups T1
		                inner join DocGroupsTree T2 on T2.Id = T1.ParentId
                )
                select '' as Value, '' as Text, '0' as Sort, '0' as DocCode

                union all

                select convert(varchar(max), Id), DocCode + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort, DocCode
                from vwAllDocuments
                where [Group] = 0
                      and ((PATINDEX('%Questionaries.aspx%', WebFrmFlName) > 0)
OR (PATINDEX('%CstBsnInfo.aspx%', vwAllDocuments.WebFrmFlName) > 0) 
OR (PATINDEX('%PsbDoAdtEstimations.aspx%', vwAllDocuments.WebFrmFlName) > 0)
OR (PATINDEX('%IntCstData.aspx%', vwAllDocuments.WebFrmFlName) > 0))
                order by Sort
            ";
    }


    /// <summary>
    /// SQL tekstas įrašo tėvo grupės išrinkimui iš duomenų bazės
    /// </summary>
    /// <returns>SQL tekstas</returns>
    private string SQLParent(string documentId)
    {
        // Root number 3 gives FllCode "003", and its child 12 gives [No] "3.12" and FllCode
        // "003.012", so ordering by FllCode keeps children under their parent. Only groups are
        // listed. Both "" and "null" become SQL null.
        return string.Format(@"
                    with QuestionariesTree(Id, [No], Question, [Group], Level, FllCode)
                    as
                    (
	                    select Id, convert(varchar(max), [No]), Question, [Group], 0 Level,
		                    convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) FllCode
	                    from Questionaries
	                    where ParentId is null and DocumentId = {0}

	                    union all
                    	
	                    select T1.Id, (convert(varchar(max), T2.[No]) + '.' + convert(varchar(max), T1.[No])) as [No], T1.Question, T1.[Group], T2.Level + 1,
	                    convert(varchar (100), T2.FllCode + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                    from Questionaries as T1
		                    inner join QuestionariesTree as T2 on T2.Id = T1.ParentId
                    )
                    select '' as Value, '' as Text, '' FllCode

                    union all

                    select convert(varchar(max), Id) as Value, [No] + ' - ' + left(Question, 60) + case when len(Question) > 60 then '...' else '' end, FllCode
                    from QuestionariesTree
                    where [Group] = 1
                    Order By FllCode
                ", documentId == "" || documentId == "null" ? "null" : Quote(documentId));
    }


    /// <summary>
    /// SQL tekstas įrašo įterpimui į duomenų bazę
    /// </summary>
    /// <param name="parentId">Tėvo id</param>
    /// <param name="group">Ar grupė</param>
    /// <param name="question">Jei klausimas - tai klausimas, jei grupė - tai grupės pavadinimas</param>
    /// <returns>SQL tekstas</returns>
    private string SQLInsert(string parentId, string documentId, string no, string group, string question, string mtdReference)
    {
        // An empty parent, question or MtdReference becomes null, and a document of "" or "null"
        // does too. The group value is passed unquoted as 1 or 0.
        return string.Format(@"
                    execute spQuestionariesIns {0}, {1}, {2}, {3}, {4}, {5}
                ", parentId == "" ? "null" : Quote(parentId), documentId == "" || documentId == "null" ? "null" : Quote(documentId), Quote(no), group, question == "" ? "null" : Quote(question),
                mtdReference == "" ? "null" : Quote(mtdReference));
    }


    /// <summary>
    /// SQL tekstas įrašo atnaujinimui duomenų bazėje
    /// </summary>
    /// <param name="id">Atnaujinamo įrašo id</param>
    /// <param name="parentId">Tėvo id</param>
    /// <param name="group">Ar grupė</param>
    /// <param name="question">Jei klausimas - tai klausimas, jei grupė - tai grupės pavadinimas</param>
    /// <returns>SQL tekstas</returns>
    private string SQLUpdate(string id, string parentId, string documentId, string no, string group, string question, string mtdReference)
    {
        // Same conversions as SQLInsert, with the record id first.
        return string.Format(@"
                    execute spQuestionariesUpd {0}, {1}, {2}, {3}, {4}, {5}, {6}
                ", Quote(id), parentId == "" ? "null" : Quote(parentId), documentId == "" || documentId == "null" ? "null" : Quote(documentId), Quote(no), group, question == "" ? "null" : Quote(question),
                mtdReference == "" ? "null" : Quote(mtdReference));
    }

    #endregion
}
