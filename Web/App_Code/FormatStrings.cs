/*
 * Composite format strings plus extension methods that render decimals and ints with them.
 * Nullable overloads return an empty string or a caller-supplied text when there is no value.
 */
using System;
using System.Globalization;

public static class FormatStrings
{
    public const string Amount = "{0:#,##0.00}";
    /// <summary>
    /// Sections are positive;negative;zero. A space section blanks that case, and the negative
    /// section prints the absolute value. So AmountD shows only positives, and AmountC shows only
    /// negatives, without a sign.
    /// </summary>
    public const string AmountD = "{0:#,##0.00; ; }";
    public const string AmountD0 = "{0:#,##0.00; ;#,##0.00}";
    public const string AmountC = "{0: ;#,##0.00; }";
    public const string AmountC0 = "{0: ;#,##0.00;#,##0.00}";
    /// <summary>
    /// For example, -5 gives "(K) 5.00", 5 gives "(D) 5.00", and 0 gives "0.00".
    /// </summary>
    public const string AmountDC = "{0:(D) #,##0.00;(K) #,##0.00;#,##0.00}";
    public const string Date = "{0:d}";
    public const string Duration = "{0:#,###0.000}";
    public const string Percent = "{0:P2}";
    public const string Number0 = "{0:N0}";
    public const string Percent0 = "{0:P0}";

    public static string ToAmount(this decimal? amount)
    {
        // Group and decimal separators come from the current culture.
        return amount.HasValue ? string.Format(Amount, amount) : "";
    }

    public static decimal? RndAmount(this decimal? amount, int decimals)
    {
        // AwayFromZero rounds 2.345 to 2.35, where the default banker's rounding would give 2.34.
        return amount.HasValue? Math.Round((decimal)amount, decimals, MidpointRounding.AwayFromZero): (decimal?)null;
    }

    public static string ToAmount(this decimal? amount, string nullValue)
    {
        return amount.HasValue ? string.Format(Amount, amount) : nullValue;
    }

    public static string ToNumber(this int? amount, string nullValue)
    {
        // Invariant culture keeps the minus sign and digits independent of the server culture.
        return amount.HasValue  ? amount.Value.ToString(CultureInfo.InvariantCulture) : nullValue;
    }

    public static string ToAmount(this decimal amount)
    {
        return string.Format(Amount, amount);
    }

    public static string ToAmountDC(this decimal amount)
    {
        return string.Format(AmountDC, amount);
    }

    public static string ToPercent(this decimal? percent)
    {
        return percent.HasValue ? string.Format(Percent, percent) : "";
    }

    public static string ToPercent(this decimal percent)
    {
        return string.Format(Percent, percent);
    }
}
