/*
 * Two recursive searches of an ASP.NET control tree. findControl returns the first control with
 * the given ID in depth-first order, or null. findControls appends to the caller's list every
 * control whose exact runtime type is t, excluding subclasses.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.Hosting;


    public class Helpers
    {
        /* Find a control by its ID */
        public static Control findControl(string ID, Control parent)
        {
            foreach (Control cc in parent.Controls)
            {
                if (cc.ID == ID)
                {
                    return cc;
                }
                else
                {
                    Control ccInner = findControl(ID, cc);
                    if (ccInner != null) { return ccInner; }
                }
            }
            return null;
        }

        public static void findControls(Type t, Control topControl, List<Control> list)
        {
            foreach (Control cc in topControl.Controls)
            {
                if (cc.GetType() == t)
                {
                    list.Add(cc);
                }
                // Recurses into matches too, so nested controls of the same type are all
                // collected.
                findControls(t, cc, list);
            }
        }
    }
