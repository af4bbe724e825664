// Stand-in of the identity server (OpenID Connect, sign-in without a form) under /auth: the discovery document and an
// empty key set, the authorization endpoint that answers at once with a code for the user the client signs in (the
// "clients" collection, or the request's login_hint), the token endpoint (authorization code with PKCE, refresh token,
// the Editor's "exchange" grant), user info and end session. Tokens are unsigned JWTs ("alg":"none"); the access
// token carries its scopes as an array, the id_token one "email". Codes and refresh tokens live in the "grants" collection.
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

/// <summary>
/// Map registers the endpoints on one route group, and they all share the Store passed in. The
/// authorization endpoint adds a code grant that lasts five minutes. The token endpoint removes a
/// code or refresh grant under the store's Gate lock, so each handle works once. A code that then
/// fails the expiry, redirect_uri or verifier check is gone as well. Tokens adds a new refresh
/// grant whenever offline_access is among the scopes. Issuer is rebuilt from each request, so
/// userinfo and the exchange grant accept a token only when it reaches the server under the same
/// scheme, host and path base it was issued under.
/// </summary>
public static class Identity
{
    private static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(5);
    private const int AccessTokenSeconds = 3600;

    public static void Map(WebApplication app, Store store)
    {
        var auth = app.MapGroup("/auth");

        auth.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
        {
            var issuer = Issuer(request);
            return Wire.Json(new JObject
            {
                ["issuer"] = issuer,
                ["jwks_uri"] = issuer + "/.well-known/openid-configuration/jwks",
                ["authorization_endpoint"] = issuer + "/connect/authorize",
                ["token_endpoint"] = issuer + "/connect/token",
                ["userinfo_endpoint"] = issuer + "/connect/userinfo",
                ["end_session_endpoint"] = issuer + "/connect/endsession",
                ["response_types_supported"] = new JArray("code"),
                ["grant_types_supported"] = new JArray("authorization_code", "refresh_token", "exchange"),
                ["subject_types_supported"] = new JArray("public"),
                ["id_token_signing_alg_values_supported"] = new JArray("none"),
                ["code_challenge_methods_supported"] = new JArray("S256", "plain"),
                ["token_endpoint_auth_methods_supported"] = new JArray("client_secret_basic", "client_secret_post"),
            });
        });

        auth.MapGet("/.well-known/openid-configuration/jwks", () => Wire.Json(new JObject { ["keys"] = new JArray() }));

        auth.MapGet("/connect/authorize", (HttpRequest request) =>
        {
            var query = request.Query;
            var client = store.Find("clients", (string)query["client_id"]);
            string redirectUri = query["redirect_uri"];
            if (client == null || !Uri.TryCreate(redirectUri, UriKind.Absolute, out _))
                return Error("invalid_request", "unknown client or redirect_uri");

            if (query["response_type"] != "code")
                return Redirect(redirectUri, ("error", "unsupported_response_type"), ("state", query["state"]));

            var user = UserFor(store, client, query["login_hint"]);
            if (user == null)
                return Redirect(redirectUri, ("error", "access_denied"), ("state", query["state"]));

            var code = NewHandle();
            store.Add("grants", new JObject
            {
                ["Id"] = code,
                ["Kind"] = "code",
                ["Client"] = (string)client["Id"],
                ["User"] = (string)user["Id"],
                ["RedirectUri"] = redirectUri,
                ["CodeChallenge"] = (string)query["code_challenge"],
                ["CodeChallengeMethod"] = (string)query["code_challenge_method"],
                ["Scopes"] = new JArray(Scopes(query["scope"])),
                ["Nonce"] = (string)query["nonce"],
                ["AuthTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["Expires"] = DateTimeOffset.UtcNow.Add(CodeLifetime).ToUnixTimeSeconds(),
            });
            return Redirect(redirectUri, ("code", code), ("state", query["state"]));
        });

        auth.MapPost("/connect/token", async (HttpRequest request) =>
        {
            if (!request.HasFormContentType)
                return Error("invalid_request", "form body expected");
            var form = await request.ReadFormAsync();
            var (clientId, secret) = ClientCredentials(request, form);
            var client = store.Find("clients", clientId);
            if (client == null || (!string.IsNullOrEmpty((string)client["Secret"]) && (string)client["Secret"] != secret))
                return Error("invalid_client", null, 401);

            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            switch ((string)form["grant_type"])
            {
                case "authorization_code":
                {
                    var grant = Take(store, form["code"], "code", clientId);
                    if (grant == null || (long)grant["Expires"] < now || (string)grant["RedirectUri"] != form["redirect_uri"]
                        || !VerifierMatches(grant, form["code_verifier"]))
                        return Error("invalid_grant");
                    return Tokens(request, store, client, grant);
                }
                case "refresh_token":
                {
                    var grant = Take(store, form["refresh_token"], "refresh", clientId);
                    if (grant == null)
                        return Error("invalid_grant");
                    // A narrower scope may be asked for on refresh, never a wider one.
                    var asked = Scopes(form["scope"]);
                    if (asked.Length > 0)
                    {
                        if (asked.Except(grant["Scopes"].Values<string>()).Any())
                            return Error("invalid_scope");
                        grant["Scopes"] = new JArray(asked);
                    }
                    return Tokens(request, store, client, grant);
                }
                case "exchange":
                {
                    // The Editor trades an access token this server gave another program for tokens of its own client.
                    var source = ReadJwt(form["token"]);
                    var user = source == null || (string)source["iss"] != Issuer(request) || (long?)source["exp"] < now
                        ? null
                        : store.Find("users", (string)source["sub"]);
                    if (user == null)
                        return Error("invalid_grant");
                    return Tokens(request, store, client, new JObject
                    {
                        ["User"] = (string)user["Id"],
                        ["Scopes"] = new JArray(Scopes(form["scope"])),
                        ["AuthTime"] = now,
                    });
                }
                default:
                    return Error("unsupported_grant_type");
            }
        });

        auth.MapMethods("/connect/userinfo", new[] { "GET", "POST" }, (HttpRequest request) =>
        {
            var claims = Wire.Claims(request);
            var user = claims == null || (string)claims["iss"] != Issuer(request) || (long?)claims["exp"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                ? null
                : store.Find("users", (string)claims["sub"]);
            if (user == null)
                return Error("invalid_token", null, 401);
            return Wire.Json(new JObject
            {
                ["sub"] = (string)user["Id"],
                ["email"] = (string)user["Username"],
                ["name"] = Name(user),
            });
        });

        auth.MapGet("/connect/endsession", (HttpRequest request) =>
        {
            string target = request.Query["post_logout_redirect_uri"];
            if (!Uri.TryCreate(target, UriKind.Absolute, out _))
                return Results.Text("Signed out.");
            return Redirect(target, ("state", request.Query["state"]));
        });
    }

    /// <summary>The authority as the request reaches it, e.g. http://localhost:5080/auth.</summary>
    private static string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}{request.PathBase}/auth";

    private static string[] Scopes(string scope) => (scope ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);

    private static string NewHandle() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

    /// <summary>The user the client signs in, or the one the login hint names (by id or user name).</summary>
    private static JObject UserFor(Store store, JObject client, string loginHint)
    {
        if (string.IsNullOrEmpty(loginHint))
            return store.Find("users", (string)client["User"]);
        return store.Find("users", loginHint) ?? store.Find("users", loginHint, "Username");
    }

    private static string Name(JObject user) => $"{user["First"]} {user["Last"]}".Trim();

    /// <summary>Client id and secret from the HTTP Basic header (each part form-encoded), else from the form.</summary>
    private static (string Id, string Secret) ClientCredentials(HttpRequest request, IFormCollection form)
    {
        var header = (string)request.Headers.Authorization;
        if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        {
            try
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header["Basic ".Length..].Trim()));
                var colon = pair.IndexOf(':');
                if (colon >= 0)
                    return (Uri.UnescapeDataString(pair[..colon].Replace('+', ' ')), Uri.UnescapeDataString(pair[(colon + 1)..].Replace('+', ' ')));
            }
            catch (FormatException)
            {
                return (null, null);
            }
        }
        return (form["client_id"], form["client_secret"]);
    }

    /// <summary>Removes and returns the code or refresh token, if it was given to this client.</summary>
    private static JObject Take(Store store, string handle, string kind, string clientId)
    {
        if (string.IsNullOrEmpty(handle))
            return null;
        lock (store.Gate)
        {
            var grant = store.Find("grants", handle);
            if (grant == null || (string)grant["Kind"] != kind || (string)grant["Client"] != clientId)
                return null;
            store.Remove("grants", handle);
            return grant;
        }
    }

    private static bool VerifierMatches(JObject grant, string verifier)
    {
        var challenge = (string)grant["CodeChallenge"];
        if (string.IsNullOrEmpty(challenge))
            return true;
        if (string.IsNullOrEmpty(verifier))
            return false;
        return (string)grant["CodeChallengeMethod"] == "plain"
            ? verifier == challenge
            : Wire.Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))) == challenge;
    }

    /// <summary>The token reply: an access token, an id_token where openid was granted, a new refresh token where
    /// offline_access was.</summary>
    private static IResult Tokens(HttpRequest request, Store store, JObject client, JObject grant)
    {
        var user = store.Find("users", (string)grant["User"]);
        if (user == null)
            return Error("invalid_grant");
        var issuer = Issuer(request);
        var clientId = (string)client["Id"];
        var scopes = grant["Scopes"].Values<string>().ToArray();
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var authTime = (long?)grant["AuthTime"] ?? now;

        var reply = new JObject
        {
            ["access_token"] = Jwt(new JObject
            {
                ["iss"] = issuer,
                ["sub"] = (string)user["Id"],
                ["client_id"] = clientId,
                ["iat"] = now,
                ["nbf"] = now,
                ["exp"] = now + AccessTokenSeconds,
                ["auth_time"] = authTime,
                ["scope"] = new JArray(scopes),
            }),
            ["expires_in"] = AccessTokenSeconds,
            ["token_type"] = "Bearer",
            ["scope"] = string.Join(" ", scopes),
        };
        if (scopes.Contains("openid"))
        {
            var idToken = new JObject
            {
                ["iss"] = issuer,
                ["aud"] = clientId,
                ["sub"] = (string)user["Id"],
                ["iat"] = now,
                ["nbf"] = now,
                ["exp"] = now + AccessTokenSeconds,
                ["auth_time"] = authTime,
                ["email"] = (string)user["Username"],
            };
            if (!string.IsNullOrEmpty((string)grant["Nonce"]))
                idToken["nonce"] = (string)grant["Nonce"];
            reply["id_token"] = Jwt(idToken);
        }
        if (scopes.Contains("offline_access"))
        {
            var refresh = store.Add("grants", new JObject
            {
                ["Id"] = NewHandle(),
                ["Kind"] = "refresh",
                ["Client"] = clientId,
                ["User"] = (string)user["Id"],
                ["Scopes"] = new JArray(scopes),
                ["AuthTime"] = authTime,
            });
            reply["refresh_token"] = (string)refresh["Id"];
        }
        return Wire.Json(reply);
    }

    private static string Jwt(JObject payload) =>
        Wire.Base64Url(Encoding.UTF8.GetBytes(new JObject { ["alg"] = "none", ["typ"] = "JWT" }.ToString(Formatting.None))) + "."
        + Wire.Base64Url(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None))) + ".";

    private static JObject ReadJwt(string token)
    {
        var parts = (token ?? "").Split('.');
        if (parts.Length < 2)
            return null;
        try
        {
            return JObject.Parse(Encoding.UTF8.GetString(Wire.Base64Url(parts[1])));
        }
        catch (Exception e) when (e is FormatException or JsonException)
        {
            return null;
        }
    }

    /// <summary>The OAuth error form: {"error": …} with 400 (401 for a refused client or token).</summary>
    private static IResult Error(string error, string description = null, int statusCode = 400)
    {
        var body = new JObject { ["error"] = error };
        if (description != null)
            body["error_description"] = description;
        return Wire.Json(body, statusCode);
    }

    private static IResult Redirect(string target, params (string Name, string Value)[] parameters)
    {
        var query = string.Join("&", parameters.Where(p => !string.IsNullOrEmpty(p.Value))
            .Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value)));
        return Results.Redirect(target + (query.Length == 0 ? "" : (target.Contains('?') ? "&" : "?") + query));
    }
}
