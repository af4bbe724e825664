/*
 * String helpers for parsing numbers and dates with the invariant culture, cutting text around a
 * separator, URL and HTML encoding, cleaning up paths and adding an Authorization query parameter
 * to a URL. Each TryParse variant returns null on null or unparsable input, and its overload with
 * a default value returns that default instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;

namespace Pelberia.VideoExpress.Model.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Each scheme ends in a space, so a token counts as already prefixed only when a scheme
        /// word is followed by its credentials.
        /// </summary>
        static readonly List<string> _authSchemes = new List<string>() {
            "Basic ",
            "Bearer ",
            "Digest ",
            "HOBA ",
            "Mutual ",
            "Negotiate ",
            "OAuth ",
            "SCRAM-SHA-1 ",
            "SCRAM-SHA-256 ",
            "vapid "
        };

        /// <summary>
        /// Built once from the platform's invalid path characters and reused by
        /// ReplaceInvalidPathChars.
        /// </summary>
        static readonly HashSet<char> InvalidPathChars = Path.GetInvalidPathChars().ToSet();

        public static double? TryParseDouble(this string s)
        {
            if (s == null) return null;

            // NumberStyles.Number allows surrounding white space, a sign, a decimal point and
            // thousands separators but no exponent, so "1,234.5" gives 1234.5 while "1e3" gives
            // null.
            if (double.TryParse(
                s,
                System.Globalization.NumberStyles.Number,
                NumberFormatInfo.InvariantInfo,
                out double i))
                return i;

            return null;
        }

        public static double TryParseDouble(this string s, double defaultValue) => s.TryParseDouble() ?? defaultValue;
        
        public static long? TryParseLong(this string s)
        {
            if (s == null) return null;

            // An integer with a decimal point parses only if its fraction is zero: "12.00" gives
            // 12, while "12.5" and out-of-range values give null.
            if (long.TryParse(
                s,
                System.Globalization.NumberStyles.Number,
                NumberFormatInfo.InvariantInfo,
                out long i))
                return i;

            return null;
        }

        public static long TryParseLong(this string s, long defaultValue) => s.TryParseLong() ?? defaultValue;

        public static int? TryParseInt(this string s)
        {
            if (s == null) return null;

            if (int.TryParse(
                s,
                System.Globalization.NumberStyles.Number,
                NumberFormatInfo.InvariantInfo,
                out int i))
                return i;

            return null;
        }

        public static int TryParseInt(this string s, int defaultValue) => s.TryParseInt() ?? defaultValue;


        public static uint? TryParseUInt(this string s)
        {
            if (s == null) return null;

            // A negative value such as "-3" gives null because it lies outside the uint range.
            if (uint.TryParse(
                s,
                System.Globalization.NumberStyles.Number,
                NumberFormatInfo.InvariantInfo,
                out uint i))
                return i;

            return null;
        }

        public static uint TryParseUInt(this string s, uint defaultValue) => s.TryParseUInt() ?? defaultValue;

        public static DateTime? TryParseDate(this string s, string format = null)
        {
            // With a format, the whole string must match it exactly; without one, any
            // invariant-culture date form is accepted.
            if (format != null)
                return DateTime.TryParseExact(s, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var y) ? y : null;
            if (!DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var x))
                return null;
            else
                return x;
        }

        public static bool IsNullOrEmpty(this string s) => string.IsNullOrEmpty(s);
        public static bool IsNullOrWhiteSpace(this string s) => string.IsNullOrWhiteSpace(s);
        
        /// <summary>
        /// char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII, alongside the
        /// hyphen.
        /// </summary>
        public static bool IsValidHash(this string s) =>
            !s.IsNullOrWhiteSpace() &&
            s.Length == 60 &&
            s.All(x => char.IsLetterOrDigit(x) || x == '-');

        /// <summary>
        /// Cuts at the first match, so "a/b/c" with "/" gives "a"; if the separator is absent, the
        /// whole string is returned.
        /// </summary>
        public static string BeforeCut(this string s, string at)
        {
            var idx = s.IndexOf(at);
            if (idx != -1)
                return s.Substring(0, idx);
            return s;
        }

        /// <summary>
        /// Works like BeforeCut, but a missing separator gives an empty string.
        /// </summary>
        public static string BeforeCutOrNone(this string s, string at)
        {
            var idx = s.IndexOf(at);
            if (idx != -1)
                return s.Substring(0, idx);
            return "";
        }

        /// <summary>
        /// Cuts at the last match, so "a/b/c" with "/" gives "a/b".
        /// </summary>
        public static string BeforeLast(this string s, string at)
        {
            var idx = s.LastIndexOf(at);
            if (idx != -1)
                return s.Substring(0, idx);
            return s;
        }

        /// <summary>
        /// Returns the text after the first match, so "a/b/c" gives "b/c".
        /// </summary>
        public static string AfterCut(this string s, string at)
        {
            var idx = s.IndexOf(at);
            if (idx != -1)
                return s.Substring(idx + at.Length);
            return s;
        }

        /// <summary>
        /// Returns the text after the last match, so "a/b/c" gives "c"; if there is no match, the
        /// input is returned.
        /// </summary>
        public static string AfterLast(this string s, string at)
        {
            var idx = s.LastIndexOf(at);
            if (idx != -1)
                return s.Substring(idx + at.Length);
            return s;
        }

        /// <summary>
        /// Works like AfterCut, but a missing separator gives an empty string.
        /// </summary>
        public static string AfterCutOrNone(this string s, string at)
        {
            var idx = s.IndexOf(at);
            if (idx != -1)
                return s.Substring(idx + at.Length);
            return "";
        }

        public static string UrlEncode(this string s) => HttpUtility.UrlEncode(s);
        public static string UrlDecode(this string s) => HttpUtility.UrlDecode(s);
        public static string HtmlEncode(this string s) => HttpUtility.HtmlEncode(s);
        public static string HtmlDecode(this string s) => HttpUtility.HtmlDecode(s);

        public static string ReplaceInvalidPathChars(this string s, char r = '-')
            => new string(s.Select(x => InvalidPathChars.Contains(x) ? r : x).ToArray());

        public static string AddAuthorization(this string url, string token)
        {
            // A blank token or URL, including null, leaves the URL unchanged.
            if (token.IsNullOrWhiteSpace() || url.IsNullOrWhiteSpace())
                return url;

            var uri = new UriBuilder(url);
            var query = HttpUtility.ParseQueryString(uri.Query);

            // A token that already starts with a known scheme keeps it, while a bare token "abc"
            // becomes "Bearer abc".
            var prefix = _authSchemes.Any(scheme => token.StartsWith(scheme)) ? "" : "Bearer ";

            query["Authorization"] = prefix + token;
            // Any existing Authorization parameter is overwritten and other query parameters are
            // kept; the values are URL-encoded again when the collection is turned back into a
            // string.
            uri.Query = query.ToString();

            return uri.Uri.AbsoluteUri;
        }

        // Ensure a path ends with the \ character. Useful when 
        // joining paths onto it.
        public static string EnsurePathTerminated(this string value) => value.EnsureEndsWith("" + Path.DirectorySeparatorChar);

        // Remove trailing \ char from a path.
        public static string EnsurePathNotTerminated(this string value) => value.EndsWith("" + Path.DirectorySeparatorChar) ? value.Substring(0, value.Length - 1) : value;

        // Make sure a string ends with some particular character.
        public static string EnsureEndsWith(this string value, string end) 
            => value == null ? end : 
               value.EndsWith(end) ? value
               : value + end;
    }
}
