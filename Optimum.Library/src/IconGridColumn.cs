/*
 * Grid column that holds an array of icons. It binds to the named icon-index column, is centered,
 * and passes 3 to the base constructor. A null array throws, while an empty array is accepted.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Optimum.Library
{
    public class IconGridColumn : GridColumn
    {
        private Icon[] icons;

        public Icon[] Icons { get { return icons; } }

        public IconGridColumn(string headerText, string iconIndexColumnName, Icon[] icons) : base(
            headerText, iconIndexColumnName, 3, HorizontalAlignment.Center )
        {
            if(icons == null)
                throw new ArgumentNullException("icons");

            this.icons = icons;
        }
    }
}
