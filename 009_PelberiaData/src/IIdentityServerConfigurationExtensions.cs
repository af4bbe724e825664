/*
 * Classifies a Uri against the identity server settings. The Uri is lower-cased and compared with
 * the configured redirect, post-logout and authority addresses, as a prefix or, for a root logout
 * check, exactly. The configured values are not lower-cased, so they must be lower case to match.
 */
using System;
using System.Linq;

namespace Pelberia.Data
{
    public static class IIdentityServerConfigurationExtensions
    {
        public static bool IsIdentityServerRedirectUri(this IIdentityServerConfiguration configuration, Uri uri)
        {
            // ToString gives the unescaped form, while the logout and login checks below use
            // AbsoluteUri, the escaped form.
            return uri.ToString().ToLower().StartsWith(configuration.RedirectUri);
        }

        public static bool IsIdentityServerPostLogoutRedirectUri(this IIdentityServerConfiguration configuration, Uri uri)
        {
            return uri.ToString().ToLower().StartsWith(configuration.PostLogoutRedirectUri);
        }

        public static bool IsIdentityServerUri(this IIdentityServerConfiguration configuration, Uri uri)
        {
            return uri.ToString().ToLower().StartsWith(configuration.AuthorityUrl);
        }

        public static bool IsLogoutUri(this IIdentityServerConfiguration configuration, Uri uri, bool root = false)
        {
            var logoutUrl = configuration.AuthorityUrl + "/account/logout";
            // When root is true, only the bare logout address matches, and any added path or query
            // fails.
            return root ? uri.AbsoluteUri.ToLower().Equals(logoutUrl) : uri.AbsoluteUri.ToLower().StartsWith(logoutUrl);
        }

        public static bool IsLoginUri(this IIdentityServerConfiguration configuration, Uri uri)
        {
            var loginUrl = configuration.AuthorityUrl + "/account/login";
            // The query is not lower-cased, and the text client_id may appear anywhere in it. This
            // check and IsHomeLoginUri split login Uris by that text.
            return uri.AbsoluteUri.ToLower().StartsWith(loginUrl) && uri.Query.Contains("client_id");
        }

        public static bool IsHomeLoginUri(this IIdentityServerConfiguration configuration, Uri uri)
        {
            var loginUrl = configuration.AuthorityUrl + "/account/login";
            return uri.AbsoluteUri.ToLower().StartsWith(loginUrl) && !uri.Query.Contains("client_id");
        }
    }
}
