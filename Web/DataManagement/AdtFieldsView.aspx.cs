/*
 * Lists AdtFields rows with their linked documents and document group, and deletes a row when its
 * delete button is clicked. Page_Load hides the error cell and gives the data source the listing
 * query on every request. A delete takes the row id from the clicked button, runs the delete
 * procedure and rebinds the repeater. Any exception shows its message in the error cell. The query
 * uses a recursive expression over DocGroups to build each group's dotted number.
 */
using System;
using LantaVio;

public partial class DataManagement_AdtFieldsView : DtMngPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // The error cell is hidden on every request, so a message appears only on the postback
        // whose delete failed.
        tdError.Visible = false;
        dtSrcAdtFields.SetSql(SQLMain());
    }
   
    protected void DeleteClicked(object sender, EventArgs e)
    {
        try
        {
            // The button's CommandArgument carries the row id; if the sender is not an
            // ImageButton, `as` yields null and the resulting exception is caught below.
            string selectedId = (sender as System.Web.UI.WebControls.ImageButton).CommandArgument;
            DbServer.Main.Execute(SQLDelete(selectedId));
            // Rebinding right after the delete drops the removed row from this same response.
            rAdtFields.DataBind();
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
        // Anchor rows are top-level groups; each recursion appends ".No" to the parent's
        // ReqursiveNo, and Sort pads each No to three digits, e.g. group 2 under group 1 gives
        // "1.2" and "001.002". Inner joins on T2, T3 and T8 drop fields without those matches; the
        // left joins keep rows whose optional documents are missing.
        string Msa =
            @"
                with DocGroupsTree (Id, ParentId, ReqursiveNo, No, Description, Sort)
                as
                (
                    select Id, ParentId, convert(varchar(max), No) as ReqursiveNo, No, Description,
                        convert(varchar (max), replicate('0', 3 - len(convert(varchar(max), No))) + convert(varchar (max), No)) as Sort
                    from DocGroups
                    where ParentId is null

                    union all
                	
                    select T1.Id, T1.ParentId, convert(varchar(max),T2.ReqursiveNo) + '.' + convert(varchar(max),T1.No), T1.No, T1.Description,
                        convert(varchar (max), T2.Sort + '.' + replicate('0', 3 - len(convert(varchar (max), T1.No))) + convert(varchar (max), T1.No))
                    from DocGroups as T1
                        inner join DocGroupsTree as T2 on T2.Id = T1.ParentId
                )
                select T1.Id, T1.No, T1.Description, T1.GntDescription, 
                    T2.DocCode + ' - ' + T2.Description as AdtPrgDocument, 
                    T3.DocCode + ' - ' + T3.Description as AdtRslGnrDocument,
                    T4.DocCode + ' - ' + T4.Description as AdtPrgSmrDocument,
                    T5.DocCode + ' - ' + T5.Description as AcnTrnDocument,
                    T6.DocCode + ' - ' + T6.Description as AcnAnlDtDocument,
                    T7.DocCode + ' - ' + T7.Description as AcnSlcClcDocument,
                    T8.ReqursiveNo + ' - ' + T8.Description as DocGroupDescription, T8.Id as DocGroupId, T1.RslSummary
                from AdtFields T1
                    join vwAllDocuments T2 on T2.Id = T1.AdtPrgDocumentId
                    join vwAllDocuments T3 on T3.Id = T1.AdtRslGnrDocumentId
                    left join vwAllDocuments T4 on T4.Id = T1.AdtPrgSmrDocumentId
                    left join vwAllDocuments T5 on T5.Id = T1.AcnTrnDocumentId
                    left join vwAllDocuments T6 on T6.Id = T1.AcnAnlDtDocumentId
                    left join vwAllDocuments T7 on T7.Id = T1.AcnSlcClcDocumentId
                    join DocGroupsTree T8 on T8.Id = T2.DocGroupId
                order by No
            ";
        return Msa;
    }   
    private string SQLDelete(string id)
    {
        string Msa =
            string.Format
            (@"execute spAdtFieldsDel {0}",
             int.Parse(id)
             );
        return Msa;
    }   
    #endregion
}
