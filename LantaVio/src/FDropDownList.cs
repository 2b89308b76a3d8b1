/*
 * A DropDownList used as a filter field. Value maps to SelectedValue, ClearControl resets it to
 * EmptyValue, and IsEmpty is true for an empty value or for EmptyValue.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LantaVio
{
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:FDropDownList runat=server></{0}:FDropDownList>")
    ]
    public class FDropDownList : DropDownList, IFilterControl
    {
        public void ClearControl()
        {
            Value = EmptyValue;
        }

        public string Value
        {
            get
            {
                return SelectedValue;
            }
            set
            {
                // Once items exist, a value that matches no item makes this setter throw
                // ArgumentOutOfRangeException, so EmptyValue must be one of the item values for
                // ClearControl.
                SelectedValue = value;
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
                return String.IsNullOrEmpty(Value) ||
                       EmptyValue == Value;  
            }
        }
    }
}
