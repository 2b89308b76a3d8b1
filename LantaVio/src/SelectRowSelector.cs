/*
 * Look up a SelectRow's text by its value, using ordinal string equality. The variants differ in
 * what they return when no row matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LantaVio
{
    public class SelectRowSelector
    {
        /// <summary>
        /// Returns the first matching row's Text, or "" when no row matches.
        /// </summary>
        public static String getSelectedRowText(List<SelectRow> list, string value)
        {
            foreach (SelectRow row in list)
            {
                if (row.Value == value)
                    return row.Text;
            }
            return "";
        }
    }

    public static class SelectHelper
    {
        /// <summary>
        /// The same lookup as an extension method, but a miss returns null.
        /// </summary>
        public static string GetText(this List<SelectRow> items, string value)
        {
            SelectRow item = items.FirstOrDefault(w => w.Value == value);
            if (item == null)
            {
                return null;
            }
            return item.Text;
        }

        /// <summary>
        /// Maps true to the row valued "True" and false to the row valued "False", the strings that
        /// bool.ToString produces. A missing row makes First throw InvalidOperationException, and a
        /// null value returns null.
        /// </summary>
        public static string GetText(this List<SelectRow> items, bool? value)
        {
            if (value != null)
            {
                if ((bool)value)
                {
                    return items.First(w => w.Value == "True").Text;
                }
                else
                {
                    return items.First(w => w.Value == "False").Text;
                }
            }
            return null;
        }
    }
}
