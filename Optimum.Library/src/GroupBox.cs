/*
 * A group box that gives its layout to a supplied engine and sizes itself from that engine's
 * preferred size. It reports that it can grow in a direction when any direct child can. Its layout
 * is held back from the constructor until the box gets a parent.
 */
namespace Optimum.Library {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class GroupBox : System.Windows.Forms.GroupBox, IGrowable {
		private LayoutEngine layoutEngine;
		private int hGrowth;
		private int vGrowth;

		/// <summary>
		/// Hands the layout to the engine passed to the constructor.
		/// </summary>
		public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine {
			get {
				return layoutEngine;
			}
		}

		public bool HCanGrow {
			get {
				foreach (var item in Controls) {
					if (item is IGrowable && (item as IGrowable).HCanGrow) {
						return true;
					}
				}
				return false;
			}
		}

		public bool VCanGrow {
			get {
				foreach (var item in Controls) {
					if (item is IGrowable && (item as IGrowable).VCanGrow) {
						return true;
					}
				}
				return false;
			}
		}

		public int HGrowth {
			get {
				return hGrowth;
			}
			// Only zero or more is allowed; each change lays the box out again.
			set {
				if (value < 0) {
					throw new Exception("value < 0");
				}
				hGrowth = value;
				PerformLayout();
			}
		}

		public int VGrowth {
			get {
				return vGrowth;
			}
			set {
				if (value < 0) {
					throw new Exception("value < 0");
				}
				vGrowth = value;
				PerformLayout();
			}
		}

		public GroupBox(string text, LayoutEngine layoutEngine) {
			this.layoutEngine = layoutEngine;
			// Suspended here and resumed in OnParentChanged, so the layout doesn't run before the
			// box is placed.
			SuspendLayout();
			Text = text;
			Margin = Metrics.Margin;
			// The top padding becomes the normal top padding minus the left padding plus two em,
			// which leaves room for the caption.
			Padding = Metrics.Padding + new Padding(0, -Metrics.Padding.Left + Metrics.EmSize * 2, 0, 0);
			Dock = DockStyle.Fill;
		}

		protected override void OnParentChanged(EventArgs e) {
			try {
				base.OnParentChanged(e);
				ResumeLayout();
			}
			catch (Exception x) {
				x.ShowError();
			}
		}

		/// <summary>
		/// Ignores the proposed size. The width is at least the caption width plus three em: a
		/// 60-pixel caption with an 8-pixel em needs 84.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize) {
			var result = layoutEngine.PreferredSize;
			var headerWidth = 0;
			if (Text.HasValue()) {
				headerWidth = Metrics.GetTextSize(Text, Font).Width;
			}
			result.Width = Math.Max(result.Width, headerWidth + Metrics.EmSize * 3);
			return result;
		}

	}

}
