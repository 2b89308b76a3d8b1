/*
 * Server-side extender for a TextBox that passes three settings, a format expression, a format
 * type and a maximum length, to a client script behavior embedded as a resource. Each value is
 * kept in ViewState, so it survives postbacks, and reads back a default when nothing has been
 * stored: "{0}", FormatTypes.Text or 0.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LantaVio.Extenders
{
    /// <summary>
    /// Класс расширяет функционал поля ввода функцией форматирования введенных данных
    /// </summary>
    [TargetControlType(typeof(TextBox))]
    [AjaxControlToolkit.ClientScriptResource("ADDB.FormatBehavior", "LantaVio.Extenders.Format.FormatBehavior.js")]
    public class FormatExtender : AjaxControlToolkit.ExtenderControlBase
    {
        /// <summary>
        /// Шаблон форматирования для введенных данных
        /// </summary>
        [AjaxControlToolkit.ExtenderControlProperty]
        public string FormatExpression
        {
            get
            {
                string formatExpression = (string)ViewState["FormatExpression"];
                // Only a null entry triggers the default, so an empty string that was explicitly
                // stored is returned as it is.
                return (formatExpression == null) ? "{0}" : formatExpression;
            }
            set
            {
                ViewState["FormatExpression"] = value;
            }
        }

        /// <summary>
        /// Тип форматирования для введенных данных
        /// </summary>
        [AjaxControlToolkit.ExtenderControlProperty]
        public FormatTypes FormatType
        {
            get
            {
                // An unset entry reads as Text, the enum member whose value is 0.
                return ViewState["FormatType"] == null ? FormatTypes.Text : (FormatTypes)ViewState["FormatType"];
            }
            set
            {
                ViewState["FormatType"] = (FormatTypes)value;
            }
        }

        /// <summary>
        /// Максимальная допустимая длина поля
        /// </summary>
        [AjaxControlToolkit.ExtenderControlProperty]
        public int MaxLength
        {
            get
            {
                // Nothing stored gives 0, and a stored value must be an int or the unboxing cast
                // throws.
                return ViewState["MaxLength"] == null ? 0 : (int)ViewState["MaxLength"];
            }
            set
            {
                ViewState["MaxLength"] = value;
            }
        }
    }
}
