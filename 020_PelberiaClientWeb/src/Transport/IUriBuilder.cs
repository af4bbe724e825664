/*
 * Contract for building Uri values from a base address and path segments. It can then append more
 * path segments, query parameters and skip/take paging, and it formats dates for use in query
 * strings.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Client.Web.Transport
{
    public interface IUriBuilder
    {
        Uri AppendPathSegments(Uri uri, params string[] segments);

        Uri AppendQueryParameters(Uri uri, params KeyValuePair<string, string>[] parameters);

        Uri AppendQueryParameters(Uri uri, IEnumerable<KeyValuePair<string, string>> parameters);

        Uri AppendPagingParameters(Uri baseUri, int? skip, int? take);

        Uri Create(string baseAddress);

        Uri Create(string baseAddress, params string[] segments);

        Uri Create(string baseAddress, string[] segments, int? skip, int? take);

        string FormatDateAsQueryParameter(DateTime date);
        string FormatDateTimeAsQueryParameter(DateTime dateTime);
    }
}
