/*
 * Collects .NET composite format strings for amounts, dates and percents, with extension methods
 * that apply them to plain and nullable values and let the caller choose the text shown for null.
 * Amount and percent output follows the current culture; the ToNumber overloads use the invariant
 * culture.
 */
using System;
using System.Globalization;

namespace Torbeto.Domain
{
    public static class FormatStrings
    {
        public const string Amount = "{0:#,##0.00}";
        /// <summary>
        /// Sections run positive;negative;zero. AmountD shows only positive amounts and a space
        /// otherwise; AmountD0 also prints zero as 0.00.
        /// </summary>
        public const string AmountD = "{0:#,##0.00; ; }";
        public const string AmountD0 = "{0:#,##0.00; ;#,##0.00}";
        /// <summary>
        /// AmountC shows only negatives, printed without a minus because they have their own
        /// section; AmountC0 also prints zero.
        /// </summary>
        public const string AmountC = "{0: ;#,##0.00; }";
        public const string AmountC0 = "{0: ;#,##0.00;#,##0.00}";
        /// <summary>
        /// Example: 1234.5 gives (D) 1,234.50 and -1234.5 gives (K) 1,234.50, using the culture's
        /// separators.
        /// </summary>
        public const string AmountDC = "{0:(D) #,##0.00;(K) #,##0.00;#,##0.00}";
        public const string Date = "{0:d}";
        public const string Duration = "{0:N2}";
        /// <summary>
        /// P2 multiplies by 100, so 0.125 prints as 12.50 with the culture's percent sign.
        /// </summary>
        public const string Percent = "{0:P2}";
        public const string Number0 = "{0:N0}";
        public const string Percent0 = "{0:P0}";

        public static string ToAmount(this decimal? amount)
        {
            if (amount == null)
                return "";
            else
                return string.Format(FormatStrings.Amount, amount);

        }

        public static decimal? IfEmpty(this decimal? amount, decimal? emptyValue)
        {
            if (amount == null)
                return emptyValue;
            else
                return amount;

        }

        public static decimal? RndAmount(this decimal? amount, int decimals)
        {
            // Rounds halves away from zero: with 2 decimals, 2.345 gives 2.35 and -2.345 gives
            // -2.35; null stays null.
            if (amount == null)
                return null;
            else
                return Math.Round(amount.Value, decimals, MidpointRounding.AwayFromZero);
        }

        public static string ToAmount(this decimal? amount, string nullValue)
        {
            if (amount == null)
                return nullValue;
            else
                return string.Format(FormatStrings.Amount, amount);

        }

        public static string ToNumber(this int? amount, string nullValue)
        {
            if (amount == null)
                return nullValue;
            else
                return amount.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToNumber(this double? amount, string nullValue)
        {
            if (amount == null)
                return nullValue;
            else
                return amount.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string ToNumber(this double? amount, string nullValue, string negativeValue)
        {
            if (amount == null)
                return nullValue;
            else
            {
                // Any negative value returns negativeValue in place of the number; zero prints as
                // 0.
                if (amount.Value < 0)
                {
                    return negativeValue;
                }

                return amount.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public static string ToNumber(this int? amount)
        {
            return amount.ToNumber("");
        }

        public static string ToAmount(this decimal amount)
        {
            return string.Format(FormatStrings.Amount, amount);
        }

        public static string ToAmountDC(this decimal amount)
        {
            return string.Format(FormatStrings.AmountDC, amount);
        }

        public static string ToPercent(this decimal? percent)
        {
            if (percent == null)
                return "";
            else
                return string.Format(FormatStrings.Percent, percent);
        }

        public static string ToPercent(this decimal? percent, string nullValue)
        {
            if (percent == null)
                return nullValue;
            else
                return string.Format(FormatStrings.Percent, percent);
        }

        public static string ToPercent(this decimal percent)
        {
            return string.Format(FormatStrings.Percent, percent);
        }
    }
}
