/*
 * Computes the shared layout units from a sample TextBox's font and the screen DPI. The em-based
 * sizes and margins come from those units, and text box widths and heights are derived from a
 * character count. The static constructor fills every cached value before any member is used.
 * GetTextSize reuses the Graphics created there.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Optimum.Library
{
	public static class Metrics
	{
		/// <summary>
		/// Widths are charged per bracket of characters. The first 5 characters count at full
		/// width, the next 10 at 0.75, the next 15 at 0.5 and the next 70 at 0.25, so wide fields
		/// grow ever more slowly.
		/// </summary>
		private static int[] lengthBrackets = new int[] { 5, 10, 15, 70 };
		private static double[] widthRatios = new double[] { 1d, 0.75d, 0.50d, 0.25d };

		public const double InchInCm = 2.54d;

		private static int emSize;
		public static int EmSize { get { return emSize; } }

		private static int emSize25;
		public static int EmSize25 { get { return emSize25; } }

		private static int emSize50;
		public static int EmSize50 { get { return emSize50; } }

		private static int emSize75;
		public static int EmSize75 { get { return emSize75; } }

		public static Padding Margin { get { return new Padding(EmSize25); } }
		public static Padding Padding { get { return new Padding(EmSize75); } }
		public static Padding LeftGroupSpace { get { return new Padding(EmSize50, 0, 0, 0); } }
		public static Padding RightGroupSpace { get { return new Padding(0, 0, EmSize50, 0); } }
		public static Padding TopGroupSpace { get { return new Padding(0, EmSize50, 0, 0); } }
		public static Padding BottomGroupSpace { get { return new Padding(0, 0, 0, EmSize50); } }
		public static Padding LeftEntrySpace { get { return new Padding(EmSize, 0, 0, 0); } }
		public static Padding RightEntrySpace { get { return new Padding(0, 0, EmSize, 0); } }
		public static Padding TopEntrySpace { get { return new Padding(0, EmSize75, 0, 0); } }
		public static Padding BottomEntrySpace { get { return new Padding(0, 0, 0, EmSize75); } }

		private static float textBoxCharWidth;
		private static float textBoxCharHeight;

		private static Graphics sampleGraphics;

		static Metrics()
		{
			using(System.Windows.Forms.TextBox sample = new System.Windows.Forms.TextBox())
			{
				sampleGraphics = sample.CreateGraphics();
				// Scales the font size by DpiX/96. For example, a font size of 8.25 at 96 DPI
				// gives 8.25, and at 144 DPI it gives 12.375.
				textBoxCharWidth = (float)((double)sample.Font.Size * (double)sampleGraphics.DpiX / 96d);
				textBoxCharHeight = sample.Font.Height;
				// A quarter of that value, rounded away from zero, is the base unit: 8.25/4=2.06
				// rounds to 2, so EmSize50=4, EmSize75=6 and EmSize=8.
				emSize25 = (int)Math.Round((double)sample.Font.Size * (double)sampleGraphics.DpiX / 96d / 4d, MidpointRounding.AwayFromZero);
			}

			emSize50 = emSize25 * 2;
			emSize75 = emSize25 * 3;
			emSize = emSize25 * 4;
		}

		public static int GetPreferredTextBoxWidth(int length)
		{
			double preferredWidth = 0;

			if(length <= 0) throw new ArgumentException("length <= 0");

			// Walks the brackets, consuming the length. With a char width of 8, length 20 gives
			// 5*8*1 + 10*8*0.75 + 5*8*0.5 = 40+60+20 = 120. Characters beyond the 100 covered by
			// the brackets add nothing here.
			for(int i = 0; i < lengthBrackets.Length && length > 0; i++)
			{
				int bracketLength = Math.Min(length, lengthBrackets[i]);
				preferredWidth += bracketLength * (double)textBoxCharWidth * widthRatios[i];
				length -= bracketLength;
			}

			return (int)preferredWidth;
		}
		public static int GetMaxTextBoxWidth(int length)
		{
			if(length <= 0) throw new ArgumentException("length <= 0");

			int brakcketLength = lengthBrackets.Sum();

			if(length <= brakcketLength) return GetPreferredTextBoxWidth(length);

			// Past the 100 bracketed characters, each extra character adds a quarter width. With a
			// char width of 8, length 150 gives 300 + 50*8*0.25 = 400.
			return GetPreferredTextBoxWidth(length) + (int)((length - brakcketLength) * (double)textBoxCharWidth * (widthRatios.Last()));
		}

		public static int GetPreferredTextBoxHeight(bool multiline)
		{
			// A multiline box is sized for five text lines, a single-line box for one.
			return (int)((multiline ? 5 : 1) * textBoxCharHeight);
		}
		public static bool GetPreferredTextBoxHCanGrow(int lenght)
		{
			// True only when the length exceeds the 100 bracketed characters, that is, when
			// GetMaxTextBoxWidth allows more than the preferred width.
			return lenght > lengthBrackets.Sum();
		}

		public static Size GetTextSize(string text, Font font)
		{
			StringFormat format = new StringFormat(StringFormat.GenericTypographic);
			format.SetMeasurableCharacterRanges(new[] { new CharacterRange(0, text.Length) });

			// Measures the whole string as one character range with typographic formatting inside
			// a 1000 by 1000 layout box, then rounds the bounds up to whole pixels.
			Region[] textRegion = sampleGraphics.MeasureCharacterRanges(text, font, new RectangleF(0, 0, 1000, 1000), format);
			RectangleF size = textRegion[0].GetBounds(sampleGraphics);
			return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
		}
	}
}
