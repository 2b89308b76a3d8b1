/*
 * Server-side extender for a TextBox that passes the ID of one other TextBox, its mutually
 * exclusive partner, to an embedded client script behavior. The ID is kept through the base
 * class's property helpers, and reading it gives an empty string when no partner was set.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LantaVio.Extenders
{
    /// <summary>
    /// Класс расширяет функционал поля ввода связью с взаимоисключающим ассоциированным полем
    /// </summary>
    [TargetControlType(typeof(TextBox))]
    [AjaxControlToolkit.ClientScriptResource("ADDB.MutuallyExclusiveTextBoxBehavior", "LantaVio.Extenders.MutuallyExclusiveTextBox.MutuallyExclusiveTextBoxBehavior.js")]
    public class MutuallyExclusiveTextBoxExtender : AjaxControlToolkit.ExtenderControlBase
    {
        /// <summary>
        /// ID ассоциированного поля
        /// </summary>
        [AjaxControlToolkit.ExtenderControlProperty]
        [IDReferenceProperty(typeof(TextBox))]
        public string MutuallyExclusiveTextBoxID
        {
            get
            {
                return GetPropertyValue("MutuallyExclusiveTextBoxID", "");
            }
            set
            {
                SetPropertyValue("MutuallyExclusiveTextBoxID", value);
            }
        }
    }
}
