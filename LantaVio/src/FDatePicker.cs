/*
 * A TextBox used as a filter field. Value is its Text, ClearControl resets it to EmptyValue, and
 * IsEmpty treats both an empty string and EmptyValue as empty. Rendering wraps the input in a div.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LantaVio
{
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:FDatePicker runat=server></{0}:FDatePicker>")
    ]
    public class FDatePicker : TextBox, IFilterControl
    {
        public void ClearControl()
        {
           Value = EmptyValue;
        }

        public string Value
        {
            get
            {
                return Text;
            }
            set
            {
                Text = value;
            }
        }

        public string EmptyValue
        {
            get; 
            set;
        }

        public bool IsEmpty
        {
            get 
            { 
                return String.IsNullOrEmpty(Value) || Value == EmptyValue; 
            }
        }

        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // AddAttribute applies to the next tag opened, so the "date" class goes on the div,
            // not on the input. RenderEndTag closes the input first, then the div.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "date");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            base.RenderBeginTag(writer);
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
            writer.RenderEndTag();
        }
    }
}
