/*
 * Draws a fixed piece of text as a non-selectable, user-painted control that sizes itself to that
 * text. Painting and preferred size follow the same two switches: Compact drops the vertical
 * padding, and the disabled state adds an engraved shadow one pixel to the right and down.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Optimum.Library
{
    public class Label : Control
    {
        public bool Compact { get; set; }

        /// <summary>
        /// Rejects text for which HasValue() is false; AutoSize then lets GetPreferredSize drive
        /// the control's bounds.
        /// </summary>
        public Label(string text)
        {
            if (!text.HasValue())
            {
                throw new ArgumentNullException(nameof(text));
            }

            SetStyle(ControlStyles.ContainerControl, false);
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            Text = text;

            AutoSize = true;
            Margin = Metrics.Margin;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                base.OnPaint(e);

                int y = 0;

                // Non-compact labels start the text one 3D border height plus one pixel down;
                // GetPreferredSize adds that gap twice, for above and below.
                if (!Compact)
                {
                    y += SystemInformation.Border3DSize.Height + 1;
                }

                if (Enabled)
                {
                    using (SolidBrush foreColorBrush = new SolidBrush(SystemColors.ControlText))
                    {
                        e.Graphics.DrawString(Text, Font, foreColorBrush, 0, y, new StringFormat(StringFormat.GenericTypographic));
                    }
                }
                else
                {
                    // The light copy at (1, y + 1) is drawn first so the dark copy at (0, y) sits
                    // over it, which is why a disabled label reports one extra pixel of width.
                    using (SolidBrush lightLightBrush = new SolidBrush(SystemColors.ControlLightLight))
                    using (SolidBrush darkBrush = new SolidBrush(SystemColors.ControlDark))
                    {
                        e.Graphics.DrawString(Text, Font, lightLightBrush, 1, y + 1, new StringFormat(StringFormat.GenericTypographic));
                        e.Graphics.DrawString(Text, Font, darkBrush, 0, y, new StringFormat(StringFormat.GenericTypographic));
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowError();
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size result = Metrics.GetTextSize(Text, Font);

            if (!Compact)
            {
                result += new Size(0, 2 * (SystemInformation.Border3DSize.Height + 1));
            }

            if (!Enabled)
            {
                result += new Size(1, 0);
            }

            return result;
        }

        /// <summary>
        /// Joins prefix and text with a space, or returns text unchanged without a prefix. The case
        /// test looks at the second character: prefix "New" with "Status" sees 't', so the first
        /// letter is lowered to give "New status", while "ID" gives "New ID". Text shorter than two
        /// characters throws.
        /// </summary>
        public static string TextWithPrefix(string text, string prefix)
        {
            if (!prefix.HasValue())
            {
                return text;
            }
            else
            {
                if (Char.IsUpper(text.ToCharArray()[1]))
                {
                    return prefix + " " + text;
                }
                else
                {
                    return prefix + " " + text.Substring(0, 1).ToLower() + text.Substring(1);
                }
            }
        }
    }
}
