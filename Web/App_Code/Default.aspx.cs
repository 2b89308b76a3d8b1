/*
 * Page base that admits only role 1 and sends every other role to the forms-authentication login
 * page with a return URL. It also supplies helpers that turn data-control insert, update and
 * delete failures into a message string, and that name the first empty required field.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;

public class DtMngPage : AddPage {
    public DtMngPage(): base() {
        this.Load += new System.EventHandler(DtMngPage_Load);
    }

    private void DtMngPage_Load(object sender, System.EventArgs e) {
        // RoleId 1 is the only value that passes; 0, negative values and values above 1 are all
        // redirected.
        if (((base.RoleId <= 0)
                    || (base.RoleId > 1))) {
            // The return URL is encoded by hand: an application path of "/app" gives
            // "?ReturnUrl=%2fapp%2fDefault.aspx".
            Response.Redirect((FormsAuthentication.LoginUrl + String.Format("?ReturnUrl=%2f{0}%2fDefault.aspx", Request.ApplicationPath.Substring(1))));
        }
        return;
    }

    protected override string ServicesPrefix() {
        return "../";
    }

    public bool EnableGroup(object value) {
        return false;
    }

    /// <summary>
    /// Chooses the event type from the sender. A GridView is read as a delete, a DetailsView in
    /// Edit mode as an update, and any other sender as an insert. The inner exception's message
    /// wins over the outer one, and an empty string means no error. If the event args do not match
    /// the chosen type, the as-cast gives null and the access throws NullReferenceException.
    /// </summary>
    public string ChRowInsDelErrors(object sender, EventArgs e) {
        string rtnMsg = string.Empty;
        if ((sender.GetType().Name == "GridView")) {
            if (((e as GridViewDeletedEventArgs).Exception != null)) {
                if (((e as GridViewDeletedEventArgs).Exception.InnerException != null)) {
                    rtnMsg = (e as GridViewDeletedEventArgs).Exception.InnerException.Message;
                } else {
                    rtnMsg = (e as GridViewDeletedEventArgs).Exception.Message;
                }
                (e as GridViewDeletedEventArgs).ExceptionHandled = true;  // suppresses the exception
            }
        } else if (((sender as DetailsView).CurrentMode == DetailsViewMode.Edit)) {
            if (((e as DetailsViewUpdatedEventArgs).Exception != null)) {
                if (((e as DetailsViewUpdatedEventArgs).Exception.InnerException != null)) {
                    rtnMsg = (e as DetailsViewUpdatedEventArgs).Exception.InnerException.Message;
                } else {
                    rtnMsg = (e as DetailsViewUpdatedEventArgs).Exception.Message;
                }
                (e as DetailsViewUpdatedEventArgs).ExceptionHandled = true;  // suppresses the exception
            }
        } else if (((e as DetailsViewInsertedEventArgs).Exception != null)) {
            if (((e as DetailsViewInsertedEventArgs).Exception.InnerException != null)) {
                rtnMsg = (e as DetailsViewInsertedEventArgs).Exception.InnerException.Message;
            } else {
                rtnMsg = (e as DetailsViewInsertedEventArgs).Exception.Message;
            }
            (e as DetailsViewInsertedEventArgs).ExceptionHandled = true;  // suppresses the exception
        }
        return rtnMsg;
    }

    /// <summary>
    /// Returns the label at the index of the first value equal to "", so fieldText must be at least
    /// as long as fieldValue. A null value is not treated as empty.
    /// </summary>
    public string ChNotNullErrors(string[] fieldValue, string[] fieldText) {
        for (int i = 0; (i < fieldValue.Length); i++) {
            if ((fieldValue[i] == "")) {
                return fieldText[i];
            }
        }
        return "";
    }

    public override string getDocumentCode() {
        return "Bylos ruošimas naudojimui";
    }
}
