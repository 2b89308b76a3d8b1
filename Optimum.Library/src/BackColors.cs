/*
 * Supplies a fixed palette of light background colors as read-only static properties. Notable is
 * an alias for Red. Optional is the only color not fixed in code: it is worked out once from the
 * current system colors.
 */
namespace Optimum.Library {
	using System.Drawing;
	using System.Windows.Forms;

	public static class BackColors {
		private static Color red = Color.FromArgb(255, 192, 192);
		private static Color green = Color.FromArgb(192, 255, 192);
		private static Color blue = Color.FromArgb(160, 208, 255);
		private static Color yellow = Color.FromArgb(255, 255, 192);
		private static Color orange = Color.FromArgb(255, 208, 144);
		private static Color cyan = Color.FromArgb(160, 208, 208);
		private static Color purple = Color.FromArgb(192, 192, 255);
		private static Color grey = Color.FromArgb(208, 208, 208);
		private static Color optional;

		public static Color Red {
			get {
				return red;
			}
		}

		public static Color Green {
			get {
				return green;
			}
		}

		public static Color Blue {
			get {
				return blue;
			}
		}

		public static Color Yellow {
			get {
				return yellow;
			}
		}

		public static Color Orange {
			get {
				return orange;
			}
		}

		public static Color Cyan {
			get {
				return cyan;
			}
		}

		public static Color Purple {
			get {
				return purple;
			}
		}

		public static Color Grey {
			get {
				return grey;
			}
		}

		public static Color Notable {
			get {
				return Red;
			}
		}

		public static Color Optional {
			get {
				return optional;
			}
		}

		static BackColors() {
			// Runs once, before the first use of any member, so Optional follows the Windows theme
			// active at startup. It mixes the Control and Window system colors through the
			// library's Blend extension.
			optional = SystemColors.Control.Blend(SystemColors.Window);
		}

	}

}
