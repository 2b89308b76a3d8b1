/*
 * Registers the embedded Common.js of the LantaVio assembly and PreviewScript.js of the
 * Microsoft.Web.Preview assembly with the page's ScriptManager during Load. It throws
 * HttpException when the page has none. TorbetoPage.addControls places this control right after
 * its ScriptManager.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace LantaVio
{
    public class Common : Control
    {
        private const string _script = "LantaVio.Common.Common.js";
        private const string _assemblyName = "LantaVio";
        private const string _previewAssemblyName = "Microsoft.Web.Preview";
        private const string _previewScript = "PreviewScript.js";

        protected override void OnLoad(EventArgs e)
        {
            if (!DesignMode)
            {
                ScriptManager sManager = ScriptManager.GetCurrent(Page);
                if (sManager == null)
                    throw new HttpException("A ScriptManager control must exist on the current page.");

                sManager.Scripts.Add(new ScriptReference(_script, _assemblyName));
                sManager.Scripts.Add(new ScriptReference(_previewScript, _previewAssemblyName));
            }

            base.OnLoad(e);
        }
    }
}
