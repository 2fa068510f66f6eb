using System;

namespace Big
{
    /// <summary>
    /// Short display of large numbers: 1234 is "1.23K", then M, B, T and two-letter suffixes aa, ab, and so on.
    /// </summary>
    public static class BigString
    {
        static readonly string[] suffixes = { "", "K", "M", "B", "T" };

        public static string ToString(BigDouble value, int decimals)
        {
            long group = value.Exponent < 3 ? 0 : value.Exponent / 3;
            double shown = value.Mantissa * Math.Pow(10, value.Exponent - group * 3);
            double scale = Math.Pow(10, decimals);
            shown = Math.Floor(Math.Round(shown * scale, 6)) / scale;
            return shown.ToString("0." + new string('#', decimals), System.Globalization.CultureInfo.InvariantCulture) + Suffix(group);
        }

        static string Suffix(long group)
        {
            if (group < suffixes.Length) return suffixes[group];
            long letters = group - suffixes.Length;
            return "" + (char)('a' + letters / 26 % 26) + (char)('a' + letters % 26);
        }
    }
}
