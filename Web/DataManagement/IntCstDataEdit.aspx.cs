using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LantaVio;

public partial class DataManagement_IntCstDataEdit : DtMngPage
{
    // Redaguojamo įrašo id
    private string id = "";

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
        dtSrcDocGroupsParent.SetSql(SQLParent());

        // With an id in the query string the page edits that record; without one, id stays "" and
        // SubmitClicked inserts.
        if (Request.QueryString["id"] != null)
        {
            lblTitle.Text = "Įrašo koregavimas";
            id = Request.QueryString["id"];
            // Loads only on the first request, so a postback keeps what the user typed.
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
                txtDescription.Text = dt.Rows[0]["Description"].ToString();
                // A null ParentId gives "", which selects the blank first entry of the parent
                // list.
                ddlParentId.SelectedValue = dt.Rows[0]["ParentId"].ToString();
                cbGroup.Checked = (bool)dt.Rows[0]["Group"];
                // Memorandum can be null, because groups are saved with null, and is read here as
                // unchecked.
                cbMemorandum.Checked = (dt.Rows[0]["Memorandum"] is DBNull) ? false : (bool)dt.Rows[0]["Memorandum"];
                if (cbGroup.Checked) cbMemorandum.Enabled = false;

                // The group flag is fixed once the record exists.
                cbGroup.Enabled = false;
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
            // Each failed check overwrites the message, so when both fields are empty only the
            // number message is shown.
            if (txtDescription.Text == "")
                fl = ShowMessage("Nenurodytas pavadinimas.");
            if (txtNo.Text == "")
                fl = ShowMessage("Nenurodytas numeris.");

            // Paruošiam memorandumo laukelio vertę, nes jis gali turėt ir nulinę, ir reikšmę
            string memorandum;
            // Groups are saved with a null memorandum and items with 1 or 0. The value is put into
            // the SQL text unquoted, so it must stay one of these literals.
            if (cbGroup.Checked)
                memorandum = "null";
            else
                memorandum = (cbMemorandum.Checked) ? "1" : "0";

            if (!fl)
            {
                if (id == "")
                    DbServer.Main.Execute(
                        SQLInsert(ddlParentId.SelectedValue, txtNo.Text, (cbGroup.Checked) ? "1" : "0", txtDescription.Text, memorandum)
                    );
                else
                    DbServer.Main.Execute(
                        SQLUpdate(id, ddlParentId.SelectedValue, txtNo.Text, (cbGroup.Checked) ? "1" : "0", txtDescription.Text, memorandum)
                    );

                Response.Redirect("IntCstDataView.aspx");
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
        Response.Redirect("IntCstDataView.aspx");
    }


    /// <summary>
    /// Keeps the memorandum box disabled while the record is a group, matching the null saved for
    /// groups.
    /// </summary>
    protected void cbGroup_CheckedChanged(object sender, EventArgs e)
    {
        if ((sender as CheckBox).Checked)
        {
            cbMemorandum.Enabled = false;
            return;
        }
        cbMemorandum.Enabled = true;
    }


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


    /// <summary>
    /// SQL tekstas įrašo išrinkimui iš duomenų bazės
    /// </summary>
    /// <param name="id">Išrenkamo įrašo ID</param>
    /// <returns>SQL tekstas</returns>
    private string SQLMain(string id)
    {
        return string.Format(@"
                    select Id, ParentId, No, [Group], Description, Memorandum
                    from IntCstData
                    where Id = {0}
                ", Quote(id));
    }


    /// <summary>
    /// SQL tekstas įrašo tėvo grupės išrinkimui iš duomenų bazės
    /// </summary>
    /// <returns>SQL tekstas</returns>
    private string SQLParent()
    {
        // ReqNo joins the numbers down the tree, so 4 under 1 gives "1.4". Sort pads each level to
        // three digits, "001.004", so text order matches number order while numbers have at most
        // three digits. Only groups are offered as parents. The blank row with Sort '0' comes
        // first and means no parent. Descriptions over 60 characters are cut and end with "...".
        return @"
                with IntCstDataTmp(Id, ParentId, No, [Group], Description, Data, ReqNo,Sort)
                as
                (
	                select Id, ParentId, No, [Group], Description, Data, convert(varchar(max), No),
	                convert(varchar (100), replicate('0', 3 - len(convert(varchar (100), No))) + convert(varchar (100), No)) Sort
	                from IntCstData
	                where ParentId is null

	                union all

	                select T1.Id, T1.ParentId, T1.No, T1.[Group], T1.Description, T1.Data,
	                convert(varchar(max), T2.ReqNo) + '.' + convert(varchar(max), T1.No),
	                convert(varchar (100), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (100), T1.No))) + convert(varchar (100), T1.No))
	                from IntCstData as T1
		                inner join IntCstDataTmp as T2 on T2.Id = T1.ParentId
                )
                select '' as Value, '' as Text, '0' as Sort

                Union all 

                select convert(varchar(max), Id), ReqNo + ' - ' + left(Description, 60) + case when len(Description) > 60 then '...' else '' end, Sort
                from IntCstDataTmp
                where [Group] = 1
                order by Sort
            ";
    }


    /// <summary>
    /// SQL tekstas įrašo įterpimui į duomenų bazę
    /// </summary>
    /// <param name="parentId">Tėvo id</param>
    /// <param name="no">Numeris</param>
    /// <param name="group">Ar grupė</param>
    /// <param name="description">Pavadinimas</param>
    /// <param name="memorandum">Memorandumo požymis</param>
    /// <returns>SQL tekstas</returns>
    private string SQLInsert(string parentId, string no, string group, string description, string memorandum)
    {
        // An empty parent becomes SQL null, which makes the record top-level. Group and memorandum
        // go in unquoted as 1, 0 or null.
        return string.Format(@"
                    execute spIntCstDataIns {0}, {1}, {2}, {3}, {4}
                ", parentId == "" ? "null" : Quote(parentId), Quote(no), group, Quote(description), memorandum);
    }


    /// <summary>
    /// SQL tekstas įrašo atnaujinimui duomenų bazėje
    /// </summary>
    /// <param name="id">Atnaujinamo įrašo id</param>
    /// <param name="parentId">Tėvo id</param>
    /// <param name="no">Numeris</param>
    /// <param name="group">Ar grupė</param>
    /// <param name="description">Pavadinimas</param>
    /// <param name="memorandum">Memorandumo požymis</param>
    /// <returns>SQL tekstas</returns>
    private string SQLUpdate(string id, string parentId, string no, string group, string description, string memorandum)
    {
        // Same conversions as SQLInsert, with the record id first.
        return string.Format(@"
                    execute spIntCstDataUpd {0}, {1}, {2}, {3}, {4}, {5}
                ", Quote(id), parentId == "" ? "null" : Quote(parentId), Quote(no), group, Quote(description), memorandum);
    }
}
