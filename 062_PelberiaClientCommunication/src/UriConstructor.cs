/*
 * Builds absolute URI strings from a scheme, an action used as the host, and optional query pairs,
 * returning the form normalized by System.Uri.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace Pelberia.Client.Communication
{
  public static class UriConstructor
  {
    public static string ConstructUriForScheme(string schemeName)
    {
      var uriBuilder = new UriBuilder(schemeName, string.Empty);
      return uriBuilder.Uri.AbsoluteUri;
    }

    public static string ConstructAbsoluteUri(string schemeName, string actionName, NameValueCollection queryParams = null)
    {
      var uriBuilder = new UriBuilder(schemeName, actionName)
      {
        Query = ConstructQueryString(queryParams)
      };

      return uriBuilder.Uri.AbsoluteUri;
    }

    private static string ConstructQueryString(NameValueCollection parameters)
    {
      // A null collection yields an empty query, so no question mark is added.
      if (parameters == null)
        return string.Empty;

      var items = new System.Collections.Generic.List<string>();

      // Only values are URL-encoded; names go in as they are. For example, a="x y" gives a=x+y. A
      // name with several values gets them comma-joined by the indexer.
      foreach (string name in parameters)
        items.Add(name + "=" + HttpUtility.UrlEncode(parameters[name]));

      return string.Join("&", items.ToArray());
    }
  }
}
