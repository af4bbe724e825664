/*
 * Builds absolute request URIs by joining path segments onto a base address, then appending query
 * and paging parameters, and formats dates as query values. The four-argument Create runs the
 * segment overload first and then AppendPagingParameters. Each Append method starts from the URI's
 * AbsoluteUri and chooses "?" or "&" by whether a query is already present, so path segments must
 * be added before any query. Keys, values and segments are inserted as given.
 */
using System.Text;
using System.Linq;
using System;
using System.Collections.Generic;

namespace Pelberia.Client.Web.Transport
{
    public class AbsoluteUriBuilder : IUriBuilder
    {
        public Uri Create(string baseAddress, string[] segments, int? skip, int? take)
        {
            var baseUri = Create(baseAddress, segments);
            return AppendPagingParameters(baseUri, skip, take);
        }

        public string FormatDateAsQueryParameter(DateTime date)
        {
            // Month and day are not zero-padded, so month 3 and day 7 give "-3-7" at the end
            // rather than "-03-07".
            return $"{date.Year}-{date.Month}-{date.Day}";
        }

        public string FormatDateTimeAsQueryParameter(DateTime dateTime)
        {
            // The value is converted to UTC before formatting with the round-trip "O" pattern and
            // the invariant culture, so the text carries fractional seconds and a UTC marker.
            return dateTime.ToUniversalTime().ToString("O", System.Globalization.CultureInfo.InvariantCulture);
        }

        public Uri AppendPathSegments(Uri uri, params string[] segments)
        {
            // Anything appended after a query would become part of the query, so a URI that
            // already has one is rejected.
            if (!string.IsNullOrEmpty(uri.Query))
            {
                throw new InvalidOperationException("Cannot append path after query parameters.");
            }

            var sb = new StringBuilder(uri.AbsoluteUri);
            // A slash is added only when the URI does not already end in one, so "B/api" with
            // ["a","b"] becomes "B/api/a/b".
            if (segments.Length > 0 && !uri.AbsoluteUri.EndsWith("/"))
            {
                sb.Append('/');
            }
            sb.AppendFormat("{0}", string.Join("/", segments));
            return new Uri(sb.ToString());
        }

        public Uri AppendQueryParameters(Uri uri, params KeyValuePair<string, string>[] parameters)
        {
            return AppendQueryParameters(uri, (IEnumerable<KeyValuePair<string, string>>) parameters);
        }

        public Uri AppendQueryParameters(Uri uri, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var sb = new StringBuilder(uri.AbsoluteUri);
            // The separator is chosen once. "B/x?a=1" with (b,2),(c,3) gives "B/x?a=1&b=2&c=3". An
            // empty parameter list still leaves a trailing "?" or "&".
            sb.Append(string.IsNullOrEmpty(uri.Query) ? "?" : "&");
            sb.Append(string.Join("&", parameters.Select(
                p => $"{p.Key}={p.Value}")));

            return new Uri(sb.ToString());
        }

        public Uri AppendPagingParameters(Uri uri, int? skip, int? take)
        {
            var sb = new StringBuilder(uri.AbsoluteUri);
            // Only the first parameter written uses this separator. skip 20 and take 10 on "B/x"
            // give "B/x?skip=20&take=10", and if both are null the URI text is unchanged.
            var separator = string.IsNullOrEmpty(uri.Query) ? "?" : "&";

            if (skip.HasValue)
            {
                sb.AppendFormat("{0}skip={1}", separator, skip);
            }

            if (take.HasValue)
            {
                if (!skip.HasValue)
                {
                    sb.AppendFormat("{0}take={1}", separator,take);
                }
                else
                {
                    sb.AppendFormat("&take={0}", take);
                }
            }

            return new Uri(sb.ToString());
        }

        public Uri Create(string baseAddress)
        {
            return new Uri(baseAddress);
        }

        public Uri Create(string baseAddress, params string[] segments)
        {
            if (segments == null || segments.Length == 0)
            {
                return Create(baseAddress);
            }

            // Segments are joined raw, so a segment that begins with "?" starts the query part of
            // the resulting URI.
            if (baseAddress.EndsWith("/"))
            {
                return new Uri($"{baseAddress}{string.Join("/", segments)}");
            }

            return new Uri($"{baseAddress}/{string.Join("/", segments)}");
        }
    }
}
