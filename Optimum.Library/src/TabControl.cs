/*
 * Tab control that takes part in growth-based layout. It can grow in a direction when any page
 * can, and changes to its growth are passed as deltas to the pages that can grow. When a page is
 * added, each growable page is enlarged toward the largest preferred page size so the pages match.
 * Its preferred size is its own non-display area plus the largest preferred page size.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Optimum.Library
{
    public class TabControl :System.Windows.Forms.TabControl, IGrowable
    {
        private int hGrowth;
        private int vGrowth;
   

        public bool HCanGrow
        {
            get
            {
                // Returns true as soon as one page can grow horizontally, and false when there are
                // no pages.
                foreach (var tp in TabPages)
                    if (((TabPage)tp).HCanGrow)
                        return true;
                return false;
            }
        }

        public bool VCanGrow
        {
            get
            {
                foreach (var tp in TabPages)
                    if (((TabPage)tp).VCanGrow)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// The getter reports the last value set.
        /// </summary>
        public int HGrowth
        {
            get
            {
                return hGrowth;
            }
            set
            {
                if(value<0)
                    throw new Exception("value < 0");

                // Only the change is passed down. Going from 10 to 25 adds 15 to each growable
                // page, and going from 25 to 5 subtracts 20. Pages that cannot grow are left
                // alone. The field is stored and layout runs after the pages are updated.
                int delta = value - hGrowth;
           
                foreach(TabPage tp in TabPages)
                    if(tp.HCanGrow)
                        tp.HGrowth += delta;

                hGrowth = value;
                PerformLayout();                
            }
        }

        /// <summary>
        /// The getter reports the last value set, as with HGrowth.
        /// </summary>
        public int VGrowth
        {
            get
            {
                return vGrowth;
            }
            set
            {
                if (value < 0)
                    throw new Exception("value < 0");

                // Same delta scheme as HGrowth, applied to pages that can grow vertically.
                int delta = value - vGrowth;

                foreach (TabPage tp in TabPages)
                    if (tp.VCanGrow)
                        tp.VGrowth += delta;

                vGrowth = value;
                PerformLayout();
            }
        }

        public TabControl()
        {
            Margin = Metrics.Margin;
            // Shrinks the control to its non-display part, the tab strip and border, so it starts
            // with an empty content area.
            Size = Size - DisplayRectangle.Size;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            try
            {
                base.OnControlAdded(e);

                var tabPages = TabPages.OfType<TabPage>();
                if (!tabPages.Any())
                    return;

                // For example, pages with preferred widths 200 and 150 give the second page, if it
                // can grow horizontally, 50 more HGrowth. Growth is added to each page's current
                // value, not set.
                Size preferredDisplaySize = Size.Empty;
                preferredDisplaySize.Width = tabPages.Max(x => x.PreferredSize.Width);
                preferredDisplaySize.Height = tabPages.Max(x => x.PreferredSize.Height);

                foreach (var tabPage in tabPages)
                {
                    if (tabPage.HCanGrow)
                    {
                        if (preferredDisplaySize.Width > tabPage.PreferredSize.Width)
                            tabPage.HGrowth += preferredDisplaySize.Width - tabPage.PreferredSize.Width;
                    }

                    if (tabPage.VCanGrow)
                    {
                        if (preferredDisplaySize.Height > tabPage.PreferredSize.Height)
                            tabPage.VGrowth += preferredDisplaySize.Height - tabPage.PreferredSize.Height;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is shown to the user instead of escaping the control-added event.
                ex.ShowError();
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size preferredDisplaySize = Size.Empty;

            var tabPages = TabPages.OfType<TabPage>();
            if (tabPages.Any())
            {
                preferredDisplaySize.Width = tabPages.Max(x => x.PreferredSize.Width);
                preferredDisplaySize.Height = tabPages.Max(x => x.PreferredSize.Height);
            }

            // The proposed size is ignored. With a non-display area of 4 by 26 and pages of at
            // most 200 by 150, the result is 204 by 176.
            return Size - DisplayRectangle.Size + preferredDisplaySize;
        }
    }
}
