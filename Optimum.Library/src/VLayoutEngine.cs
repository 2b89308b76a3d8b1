/*
 * Stacks a container's child controls vertically, each placed below the previous child's bottom
 * margin, and records the resulting outer size as PreferredSize. Before stacking, it gives
 * withdrawable children one shared withdraw value and passes a growable container's pending
 * vertical growth on to its vertically growable children. Width comes from ClientWidth, which
 * widens to the widest child, the container's pending horizontal growth and, where it applies, the
 * parent's width. Layout returns true when the computed size differs from the container's current
 * size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace Optimum.Library {

    public class VLayoutEngine : LayoutEngine {

        public override Boolean Layout(Object container, LayoutEventArgs layoutEventArgs)
        {
            Control control = container as Control;
            Size preferredSize = Size.Empty;

            IEnumerable<IWithdrawable> withdrawables = control.Controls.OfType<IWithdrawable>();
            if (withdrawables.Any()) {
                // A withdrawable container imposes its own InternalWithdraw; otherwise the
                // children share the largest PreferredWithdraw among them.
                var MaxPreferredWithdraw = control is IWithdrawable ? (control as IWithdrawable).InternalWithdraw : withdrawables.Max(x => x.PreferredWithdraw);
                foreach(IWithdrawable withdrawable in withdrawables) withdrawable.Withdraw = MaxPreferredWithdraw;
            }

            if (control is IGrowable) {
                IGrowable growable = control as IGrowable;
                if (growable.VGrowth != 0) {
                    IEnumerable<IGrowable> vGrowables = control.Controls.OfType<Control>().OfType<IGrowable>().Where(x => x.VCanGrow);
                    if (vGrowables.Any()) {
                        // Example: VGrowth 10 over three growable children gives 3 each, with the
                        // remainder 1 added to the first, so 4, 3, 3; the container's own growth
                        // then resets to zero.
                        Int32 division  = growable.VGrowth / vGrowables.Count();
                        Int32 remainder = growable.VGrowth % vGrowables.Count();
                        foreach(IGrowable vGrowable in vGrowables)
                            if (vGrowable == vGrowables.First()) vGrowable.VGrowth += division + remainder; else vGrowable.VGrowth += division;
                        growable.VGrowth = 0;
                    }
                }
            }

            preferredSize.Height = control.Padding.Top;
            IEnumerable<Control> controls = control.Controls.OfType<Control>();
            if (controls.Any()) {
                preferredSize.Width = ClientWidth(control);
                foreach (Control child in controls) {
                    if (child is IGrowable) {
                        IGrowable hGrowable = child as IGrowable;
                        if (hGrowable.HCanGrow) {
                            // This is the space left once the padding, the child's margin and its
                            // preferred width are taken from the client width; only a positive gap
                            // is added as growth.
                            Int32 difference = preferredSize.Width - control.Padding.Horizontal - child.Margin.Horizontal - child.PreferredSize.Width;
                            if (difference > 0) hGrowable.HGrowth += difference;
                        }
                    }
                    if (child.Dock == DockStyle.None || child.Dock == DockStyle.Left || child.Dock == DockStyle.Fill)
                        child.Left = control.Padding.Left + child.Margin.Left;
                    else if (child.Dock == DockStyle.Right)
                        child.Left = preferredSize.Width - control.Padding.Right - child.Margin.Right - child.PreferredSize.Width;
                    else throw new Exception("VLayoutEngine can't handle DockStyle.Top and DockStyle.Bottom");
                    child.Top = preferredSize.Height + child.Margin.Top;
                    // Fill children stretch to the full inner width but keep their preferred
                    // height; the others use their preferred size.
                    child.Size = child.Dock == DockStyle.Fill ? new Size(preferredSize.Width - control.Padding.Horizontal - child.Margin.Horizontal, child.PreferredSize.Height) : child.PreferredSize;
                    preferredSize.Height = child.Bottom + child.Margin.Bottom;
                }
            }
            preferredSize.Height = preferredSize.Height + control.Padding.Bottom;
            if (control is IGrowable) preferredSize.Height += (control as IGrowable).VGrowth;
            // Adding the border and non-client size turns the client-area size into the
            // container's outer size.
            PreferredSize = (control.Size - control.ClientSize) + preferredSize;
            return PreferredSize != control.Size;
        }

        private static Int32 ClientWidth(Control control) {
            Int32 parentWidth = 0;
            // Inside a GridExtender the container's own preferred width is used unchanged.
            if (control.Parent is GridExtender) return control.PreferredSize.Width;

            Int32 width = control.Controls.OfType<Control>().Max(x => x.PreferredSize.Width + x.Margin.Horizontal) + control.Padding.Horizontal;

            if (control is IGrowable) {
                IGrowable hGrowable = control as IGrowable;
                if (hGrowable.HGrowth != 0) width += hGrowable.HGrowth;
                // Pending horizontal growth is reset once it has been added to the width.
                hGrowable.HGrowth = 0;
            }

            if (control.Parent != null) {
                if (control.Parent is TabControl) {
                    parentWidth = (control.Parent as TabControl).TabPages.OfType<TabPage>().Max(x => x.PreferredSize.Width);
                } else {
                    if (control.Dock == DockStyle.Fill && control.Parent.LayoutEngine is VLayoutEngine) parentWidth = ClientWidth(control.Parent);
                }
                // The parent's width, less its padding, this control's margin and this control's
                // border, sets a minimum, so pages in a tab control match the widest page.
                width = Math.Max(width, parentWidth - control.Parent.Padding.Horizontal - control.Margin.Horizontal - (control.Width - control.ClientSize.Width));
            }
            return width;
        }

    }

}
