/*
 * Tab page laid out by a supplied engine, reporting that engine's last computed size as its
 * preferred size and taking part in growth distribution. It can grow in a direction when any child
 * control can, and setting a growth amount starts a new layout pass, where the engine consumes it.
 * Layout stays suspended from construction until the page gets a parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace Optimum.Library {

    public class TabPage : System.Windows.Forms.TabPage, IGrowable {

        private LayoutEngine layoutEngine;

        private Int32 hGrowth;
        private Int32 vGrowth;

        public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine {
            get {
                return layoutEngine;
            }
        }

        public Boolean HCanGrow {
            get {
                foreach(Control control in Controls)
                    if (control is IGrowable && (control as IGrowable).HCanGrow) return true;
                return false;
            }
        }

        public Boolean VCanGrow {
            get {
                foreach(Control control in Controls)
                    if (control is IGrowable && (control as IGrowable).VCanGrow) return true;
                return false;
            }
        }

        public Int32 HGrowth {
            get {
                return hGrowth;
            }
            set {
                // Growth amounts are extra pixels and cannot be negative; zero means no extra
                // space.
                if (value < 0) throw new Exception("value < 0");
                hGrowth = value;
                this.PerformLayout();
            }
        }

        public Int32 VGrowth {
            get {
                return vGrowth;
            }
            set {
                if (value < 0) throw new Exception("value < 0");
                vGrowth = value;
                this.PerformLayout();
            }
        }

        public TabPage(String text, LayoutEngine layoutEngine) : base(text) {
            this.layoutEngine = layoutEngine;
            SuspendLayout();
            Margin = Padding.Empty;
            Padding = Metrics.Padding + new Padding(-2, 0, 0, 0);
            UseVisualStyleBackColor = true;
        }

        protected override void OnParentChanged(EventArgs e) {
            try {
                base.OnParentChanged(e);
                // Matches the SuspendLayout in the constructor, so the first layout runs once the
                // page sits in its container.
                ResumeLayout();
            } catch(Exception ex) { ex.ShowError(); }
        }

        public override Size GetPreferredSize(Size proposedSize) {
            // Ignores proposedSize; the result is whatever the engine stored in its latest pass.
            return layoutEngine.PreferredSize;
        }

    }

}
