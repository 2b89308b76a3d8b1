/*
 * An empty panel whose preferred size is its minimum width and height plus its horizontal and
 * vertical growth. All four sizes reject negative values with an exception. HCanGrow and VCanGrow
 * are plain flags with no effect in this class.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Optimum.Library {
	public class PlaceHolder : System.Windows.Forms.Panel, IGrowable {
		private int hGrowth;
		private int vGrowth;
		private int minWidth;
		private int minHeight;

		public bool HCanGrow { get; set; }
		public bool VCanGrow { get; set; }

		public int HGrowth {
			get { return hGrowth; }
			set {
				if (value < 0) throw new Exception("value < 0");
				hGrowth = value;
			}
		}
		public int VGrowth {
			get { return vGrowth; }
			set {
				if (value < 0) throw new Exception("value < 0");
				vGrowth = value;
			}
		}
		public int MinWidth {
			get { return minWidth; }
			set {
				if (value < 0) throw new Exception("value < 0");
				minWidth = value;
			}
		}
		public int MinHeight {
			get { return minHeight; }
			set {
				if (value < 0) throw new Exception("value < 0");
				minHeight = value;
			}
		}

		public PlaceHolder(bool hCanGrow, bool vCanGrow, int minWidth, int minHeight) {
			// Turning off the container-control style, along with the empty margin and padding,
			// leaves the panel as a bare block of space.
			this.SetStyle(ControlStyles.ContainerControl, false);
			this.Margin = Padding.Empty;
			this.Padding = Padding.Empty;
			HCanGrow = hCanGrow;
			VCanGrow = vCanGrow;
			MinWidth = minWidth;
			MinHeight = minHeight;
		}

		/// <summary>
		/// proposedSize is ignored; MinWidth 100 with HGrowth 20 gives a width of 120.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize) {
			return new Size(MinWidth + HGrowth, MinHeight + VGrowth);
		}
	}
}
