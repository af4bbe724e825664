using System.Text;
using Newtonsoft.Json.Linq;

namespace Pelberia.Data.Web
{
    /// <summary>
    /// Checks the scopes an access token carries against the space-separated list of scopes the
    /// identity server configuration allows.
    /// </summary>
    public sealed class AccessTokenScopeValidator
    {
        /// <summary>
        /// True when every scope of the token is in the allowed list. A token that is not a JWT,
        /// or carries no scope claim, has no scopes to check and passes.
        /// </summary>
        public bool AreTokenScopesAllowed(string accessToken, string allowedScopes)
        {
            var allowed = new HashSet<string>((allowedScopes ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries));
            return GetTokenScopes(accessToken).All(allowed.Contains);
        }

        private static IEnumerable<string> GetTokenScopes(string accessToken)
        {
            var parts = accessToken?.Split('.');
            if (parts == null || parts.Length < 2)
                return [];

            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));

            return claims["scope"] switch
            {
                JArray array => array.Select(s => (string)s),
                JValue value => ((string)value ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries),
                _ => []
            };
        }
    }
}
