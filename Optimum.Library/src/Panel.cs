/*
 * Panel that hands its layout to the engine given at construction and reports its preferred size
 * from that engine. It keeps layout suspended from construction until it gets a parent. It reports
 * whether any child can grow, and it stores growth amounts that re-run the layout whenever they
 * change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using static Optimum.Library.ExtensionMethods;

namespace Optimum.Library {
  public class Panel : System.Windows.Forms.Panel, IGrowable {

		private LayoutEngine layoutEngine;
		public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine { get { return layoutEngine; } }

		public Panel(LayoutEngine layoutEngine) {
			if (layoutEngine == null) {
				throw new ArgumentNullException("layoutEngine");
			}
			this.layoutEngine = layoutEngine;
			// Layout stays suspended while children are added, and OnParentChanged resumes it.
			SuspendLayout();
			this.Margin = Padding.Empty;
			this.Padding = Padding.Empty;
		}

    /// <summary>
    /// True as soon as one child implementing IGrowable can grow horizontally. Children without the
    /// interface are ignored, and with no children the result is false.
    /// </summary>
    public bool HCanGrow {
      get {
        foreach (var control in Controls) {
          if (control is IGrowable && (control as IGrowable).HCanGrow) {
            return true;
          }
        }
        return false;
      }
    }

    public bool VCanGrow {
      get {
        foreach (var control in Controls) {
          if (control is IGrowable && (control as IGrowable).VCanGrow) {
            return true;
          }
        }
        return false;
      }
    }     

    private int hGrowth;
    public int HGrowth { 
      get { return hGrowth; } 
      set {
        // Negative growth is rejected. Any accepted value, even an unchanged one, runs the layout
        // again.
        if (value < 0) {
          throw new Exception("value < 0");
        }
        hGrowth = value;
        PerformLayout();
      }
    }

    private int vGrowth;
    public int VGrowth { 
      get { return vGrowth; } 
      set {
        if (value < 0) {
          throw new Exception("value < 0");
        }
        vGrowth = value;
        PerformLayout();
      }
    }
 
  	protected override void OnParentChanged(EventArgs e) {
			try {
				base.OnParentChanged(e);
				// Each parent change calls ResumeLayout, including a later re-parenting or
				// removal.
				ResumeLayout();
			} catch (Exception x) {
        x.ShowError();
			}
		}

		public override Size GetPreferredSize(Size proposedSize) {
			// The proposed size is ignored, and the size comes only from the engine's own
			// measurement.
			return layoutEngine.PreferredSize;
		}

	}

}
