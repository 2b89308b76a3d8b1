/*
 * Turns amounts, dates and month numbers into words. AmountInWords splits the whole part into
 * millions, thousands and a remainder, and NNN spells out each group of up to three digits with
 * the unit form its last digits need. The cents are written as two digits, not in words.
 */
using System;
using System.Globalization;

namespace Optimum.Library {
	public static class InWords {
		public static string AmountInWords(decimal amount, string currencyId, string currencyCent, string currencyName) {
			// sex is true when currencyName ends in "S" in any letter case, and it picks between
			// the NMales and NFemales word lists for the final group.
			bool sex = currencyName.EndsWith("S", true, CultureInfo.InvariantCulture);
			// The cents are the fraction times 100, formatted as "00": 12.34 gives "34" and 12.5
			// gives "50". Only the first character of the result is then capitalised.
			string words = NumberInWords((int)amount, sex) + " " + currencyId + " " + ((amount - (int)amount) * 100m).ToString("00") + " " + currencyCent;
			return words.Substring(0, 1).ToUpper() + words.Substring(1);
		}
		public static string DateInWords(DateTime date) {
			return date.Year + " m. " + MonthInWords(date.Month) + " mėn. " + date.Day + " d.";
		}
		/// <summary>
		/// month must be in the range 1 to 12; month 1 gives the first entry.
		/// </summary>
		public static string MonthInWords(int month) {
			return new[] {
				"sausio",
				"vasario",
				"kovo",
				"balandžio",
				"gegužės",
				"birželio",
				"liepos",
				"rugpjūčio",
				"rugsėjo",
				"spalio",
				"lapkričio",
				"gruodžio"
			}[month - 1];
		}

		private static string NumberInWords(int n, bool sex) {
			string result = "";
			// Values outside 0 to 999999999 produce a row of asterisks. Zero produces an empty
			// string, because every group is skipped.
			if (n < 0 || n > 999999999) return "*********";
			// For 1234567, rest = 567, tukst = 234 and mln = 1.
			int rest = n % 1000;
			int tukst = ((n - rest) % 1000000) / 1000;
			int mln = ((n - (tukst * 1000) - rest) % 1000000000) / 1000000;
			if (mln > 0) result = NNN(Convert.ToInt32(mln), true, "milijonas", "milijonai", "milijonų");
			if (tukst > 0) result = result + (result.HasValue() ? " " : "") + NNN(tukst, true, "tūkstantis", "tūkstančiai", "tūkstančių");
			if (rest > 0) result = result + (result.HasValue() ? " " : "") + NNN(rest, sex, "", "", "");
			return result;
		}
		private static string NNN(int n, bool sex, string Jonas, string Jonai, string Jonų) {
			string result = null;
			// n1, n2 and n3 are the ones, tens and hundreds digits: 215 gives 5, 1 and 2.
			int n1 = n % 10;
			int n2 = ((n - n1) % 100) / 10;
			int n3 = ((n - (n2 * 10) - n1) % 1000) / 100;
			// A tens digit of 1 uses its own word for each of 10 to 19; the other tens digits put
			// their tens word before the ones word, with a space only when the ones digit is not
			// zero.
			if (n2 == 0) {
				result = sex ? NMales(n1) : NFemales(n1);
			} else if (n2 == 1) {
				switch (n1) {
					case 0: result = "dešimt"; break;
					case 1: result = "vienuolika"; break;
					case 2: result = "dvylika"; break;
					case 3: result = "trylika"; break;
					case 4: result = "keturiolika"; break;
					case 5: result = "penkiolika"; break;
					case 6: result = "šešiolika"; break;
					case 7: result = "septyniolika"; break;
					case 8: result = "aštuoniolika"; break;
					case 9: result = "devyniolika"; break;
				}
			} else if (n2 == 2) { result = "dvidešimt" + (n1 == 0 ? "" : " ") + (sex ? NMales(n1) : NFemales(n1)); }
			else if (n2 == 3) { result = "trisdešimt" + (n1 == 0 ? "" : " ") + (sex ? NMales(n1) : NFemales(n1)); }
			else if (n2 == 4) { result = "keturiasdešimt" + (n1 == 0 ? "" : " ") + (sex ? NMales(n1) : NFemales(n1)); }
			else if (n2 == 5) { result = "penkiasdešimt" + (n1 == 0 ? "" : " ") + (sex ? NMales(n1) : NFemales(n1)); }
			else if (n2 == 6) { result = "šešiasdešimt" + (n1 == 0 ? "" : " ") + (sex ? NMales(n1) : NFemales(n1)); }
			else if (n2 == 7) { result = "septyniasdešimt" + (n1 == 0 ? "" : " ") + (sex ? NMales(n1) : NFemales(n1)); }
			else if (n2 == 8) { result = "aštuoniasdešimt" + (n1 == 0 ? "" : " ") + (sex ? NMales(n1) : NFemales(n1)); }
			else if (n2 == 9) { result = "devyniasdešimt" + (n1 == 0 ? "" : " ") + (sex ? NMales(n1) : NFemales(n1)); }

			if (n3 == 1) result = (NMales(n3)) + " šimtas" + (result.HasValue() ? " " : "") + result;
			else if (n3 > 1) result = (NMales(n3)) + " šimtai" + (result.HasValue() ? " " : "") + result;

			// The unit suffix is picked from the last digits: Jonų when the ones digit is 0 or the
			// number ends in 10 to 19, Jonas when it ends in 1, and Jonai otherwise. So 215 takes
			// Jonų, 21 takes Jonas and 23 takes Jonai.
			if (n1 == 0 | n2 == 1) return result + " " + Jonų;
			if (n1 == 1) return result + " " + Jonas;
			return result + " " + Jonai;

		}
		private static string NFemales(int n) {
			return new[] { "", "viena", "dvi", "trys", "keturios", "penkios", "šešios", "septynios", "aštuonios", "devynios" }[n];
		}
		private static string NMales(int n) {
			return new[] { "", "vienas", "du", "trys", "keturi", "penki", "šeši", "septyni", "aštuoni", "devyni" }[n];
		}

	}
}
