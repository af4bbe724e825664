using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Pelberia.Client
{
    /// <summary>
    /// Builds the query part of a route: each value is written in invariant culture (enums by
    /// name) and escaped; null values are left out.
    /// </summary>
    public static class UrlHelper
    {
        public static string AppendQuery(string url, IEnumerable<KeyValuePair<string, object>> query)
        {
            var parts = query.Where(p => p.Value != null)
                .Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture)))
                .ToList();
            if (parts.Count == 0) return url;
            return url + (url.Contains('?') ? "&" : "?") + string.Join("&", parts);
        }
    }
}
