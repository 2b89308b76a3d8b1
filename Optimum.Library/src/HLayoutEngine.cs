/*
 * Arranges a container's children left to right in one row and computes the container's preferred
 * size. Before placing children, any horizontal growth pending on an IGrowable container is split
 * among its HCanGrow children. Each vertically growable child is then given enough growth to fill
 * the row height from ClientHeight. That height may be raised to match an enclosing TabControl or
 * a Fill-docked parent laid out by this engine. Layout returns true when the computed preferred
 * size differs from the current size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Optimum.Library
{
    public class HLayoutEngine : LayoutEngine
    {
        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            Control control = container as Control;
            Size size = Size.Empty;
            IEnumerable<Control> controls;

            if (control is IGrowable)
            {
                IGrowable growableControl = control as IGrowable;
                if (growableControl.HGrowth != 0)
                {
                    var items = control.Controls.OfType<Control>().OfType<IGrowable>().Where(x => x.HCanGrow);
                    if (items.Count() > 0)
                    {
                        // Splits the growth evenly, with the remainder going to the first growable
                        // child: 10 pixels over 3 children give 4, 3 and 3.
                        int growth  =growableControl.HGrowth / items.Count();
                        int remainder  =growableControl.HGrowth % items.Count();
                        foreach (var item in items)
                        {
                            if (item == items.First())
                            {
                                item.HGrowth += growth + remainder;
                            }
                            else
                            {
                                item.HGrowth += growth;
                            }
                        }
                        // Reset once passed on, so the next layout does not hand it out again;
                        // with no growable child it stays and widens this container at the end.
                        growableControl.HGrowth = 0;
                    }
                }
            }

            size.Width = control.Padding.Left;
            controls = control.Controls.OfType<Control>();
            if (controls.Any())
            {
                size.Height = ClientHeight(control);
                foreach (Control item in controls)
                {
                    if (item is IGrowable)
                    {
                        IGrowable growableControl = item as IGrowable;
                        if (growableControl.VCanGrow)
                        {
                            // Growth needed for the child to fill the row, e.g. row height 100,
                            // padding 10, margins 6 and preferred height 60 give 24; a child
                            // already tall enough gets none.
                            int grow  =size.Height - control.Padding.Vertical - item.Margin.Vertical - item.PreferredSize.Height;
                            if (grow > 0)
                                growableControl.VGrowth += grow;
                        }
                    }

                    item.Left = size.Width + item.Margin.Left;
                    // None, Top and Fill align to the top of the row, Bottom aligns to the bottom,
                    // and Left or Right throw.
                    if (item.Dock == DockStyle.None || item.Dock == DockStyle.Top || item.Dock == DockStyle.Fill)
                        item.Top = control.Padding.Top + item.Margin.Top;
                    else if (item.Dock == DockStyle.Bottom)
                        item.Top = size.Height - control.Padding.Bottom - item.Margin.Bottom - item.PreferredSize.Height;
                    else
                        throw new Exception("HLayoutEngine can't handle DockStyle.Left and DockStyle.Right");

                    // Fill children keep their preferred width but stretch to the full row height;
                    // other children take their preferred size.
                    item.Size = item.Dock != DockStyle.Fill ? item.PreferredSize : new Size(item.PreferredSize.Width, size.Height - control.Padding.Vertical - item.Margin.Vertical);
                    size.Width = item.Right + item.Margin.Right;
                }
            }
            size.Width = size.Width + control.Padding.Right;
            if (control is IGrowable)
            {
                size.Width += (control as IGrowable).HGrowth;
            }
            // Adds the non-client border size to the computed client size.
            PreferredSize = control.Size - control.ClientSize + size;
            return PreferredSize != control.Size;
        }

        static int ClientHeight(Control control)
        {
            int height = 0;
            // Tallest child plus its margins and the padding, then any pending vertical growth,
            // which is consumed here. Layout calls this only when children exist, and the
            // recursive call is on a parent containing this control, so Max always has input.
            int result  =control.Controls.OfType<Control>().Max(x => x.PreferredSize.Height + x.Margin.Vertical) + control.Padding.Vertical;
            if (control is IGrowable)
            {
                IGrowable growableControl = control as IGrowable;
                if (growableControl.VGrowth != 0)
                {
                    result += growableControl.VGrowth;
                }
                growableControl.VGrowth = 0;
            }
            if (control.Parent != null)
            {
                if (control.Parent is TabControl)
                {
                    height = (control.Parent as TabControl).TabPages.OfType<TabPage>().Max(x => x.PreferredSize.Height);
                }
                else if (control.Dock == DockStyle.Fill && control.Parent.LayoutEngine is HLayoutEngine)
                {
                    height = ClientHeight(control.Parent);
                }
                // The row is never shorter than the space the parent offers, less the parent's
                // padding, this control's margins and its own border height.
                result = Math.Max(result, height - control.Parent.Padding.Vertical - control.Margin.Vertical - (control.Height - control.ClientSize.Height));
            }
            return result;
        }
    }
}
