// Stand-in for the maker's Plugin.Sdk (not served): its extensions, written from this plugin's calls.
using System.Globalization;

namespace Plugin.Sdk.Extensions
{
    public static class ConvertExtensions
    {
        /// <summary>
        /// Contains, false for null
        /// </summary>
        public static bool ToContains(this string source, string value)
        {
            return source != null && value != null && source.Contains(value);
        }

        /// <summary>
        /// The number in the culture (the current one for null), 0 for a non-number
        /// </summary>
        public static decimal ToDecimal(this string value, CultureInfo culture)
        {
            return decimal.TryParse(value, NumberStyles.Number, culture, out var result) ? result : 0m;
        }

        public static decimal ToDecimal(this decimal value, CultureInfo culture)
        {
            return value.ToString(culture).ToDecimal(culture);
        }
    }
}
