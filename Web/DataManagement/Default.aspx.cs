/*
 * Entry page of the data management section. Loading does nothing, and the page only reports a
 * fixed document code through getDocumentCode.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Expander;

using Torbeto.Domain;
using LantaVio;
using LantaVio.Extenders;

public partial class DataManagement_Default : DtMngPage
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    public override string getDocumentCode()
    {
        return "Bylos ruošimas naudojimui";
    }
}
