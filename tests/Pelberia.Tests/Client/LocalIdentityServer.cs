/*
 * The server serves HttpListener requests on a pool thread, beginning in the constructor, and
 * records each request's path. The listener takes a free loopback port that a short-lived
 * TcpListener finds. /authorize saves the asked scope in _scope and the token endpoint reads it
 * later, so scope claims appear only after an authorize call. TokenReply, LastGrant and Email are
 * how a test steers and inspects the token exchange.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using System.Web;

namespace Pelberia.Tests.Client;

// An identity server on this machine, at Authority: discovery, an empty key set, an authorize page
// that sends the browser straight back to the redirect address with a code, a token endpoint (the
// test's reply, else the user's tokens for the scopes asked, for the client named in the form or
// the Basic header), userinfo and an end session page that sends the browser back.
public sealed class LocalIdentityServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private string _scope = "";
    public string Authority { get; }
    public string TokenReply { get; set; }
    public string LastGrant { get; private set; }
    public string Email { get; set; } = "coach@example.com";
    public List<string> Paths { get; } = new();

    public LocalIdentityServer(string path = "")
    {
        // Binding to port 0 makes the OS pick a free port; the probe is stopped at once so the
        // HttpListener can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Root = $"http://127.0.0.1:{port}";
        Authority = Root + path;
        _listener.Prefixes.Add(Root + "/");
        _listener.Start();
        // Serve is started without being awaited and runs until Dispose closes the listener.
        _ = Task.Run(Serve);
    }

    /// <summary>The server's address without the authority's path.</summary>
    public string Root { get; }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once the listener is closed; returning here ends the loop.
            try { context = await _listener.GetContextAsync(); } catch { return; }
            var request = context.Request;
            // Cuts the authority's path off the request path. With Authority ending in "/id", a
            // request to "/id/token" is handled as "/token".
            var path = request.Url!.AbsolutePath[(Authority.Length - Root.Length)..];
            // Locked because paths are added from the serving task while the test runs on its own
            // thread.
            lock (Paths) Paths.Add(path);
            var query = request.QueryString;
            string body = null;
            switch (path)
            {
                case "/.well-known/openid-configuration":
                    body = $$"""
                        {"issuer":"{{Authority}}","jwks_uri":"{{Authority}}/jwks","token_endpoint":"{{Authority}}/token",
                         "authorization_endpoint":"{{Authority}}/authorize","userinfo_endpoint":"{{Authority}}/userinfo",
                         "end_session_endpoint":"{{Authority}}/endsession"}
                        """;
                    break;
                case "/jwks":
                    body = """{"keys":[]}""";
                    break;
                case "/authorize":
                    // Kept for the access token that the next token request issues.
                    _scope = query["scope"] ?? "";
                    // The code is always "signed-in". The state is escaped so it comes back to the
                    // client unchanged in the query.
                    context.Response.Redirect($"{query["redirect_uri"]}?code=signed-in&state={Uri.EscapeDataString(query["state"] ?? "")}");
                    break;
                case "/endsession":
                    context.Response.Redirect(query["post_logout_redirect_uri"] ?? Authority);
                    break;
                case "/userinfo":
                    body = $$"""{"sub":"u1","email":"{{Email}}","name":"Coach"}""";
                    break;
                default:
                    // Every path not matched above, /token included, is handled as the token
                    // endpoint. Its form body is kept so a test can look for values such as
                    // refresh_token=first.
                    LastGrant = await new StreamReader(request.InputStream).ReadToEndAsync();
                    // A reply set by the test wins over generated tokens.
                    body = TokenReply ?? Tokens(Client(request.Headers["Authorization"], HttpUtility.ParseQueryString(LastGrant)["client_id"]));
                    break;
            }
            // The redirect cases leave body null, so their responses carry no content.
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes);
            }
            context.Response.Close();
        }
    }

    // The client from the Basic header, else from the form.
    private static string Client(string authorization, string formClient) =>
        authorization?.StartsWith("Basic ") == true
            ? Uri.UnescapeDataString(Encoding.UTF8.GetString(Convert.FromBase64String(authorization[6..])).Split(':')[0])
            : formClient;

    /// <summary>
    /// The access token has issuer Authority, no audience, one "scope" claim per space-separated
    /// scope from the last /authorize, and sub "u1". The identity token's audience is the client,
    /// with iat and auth_time as Unix seconds; both tokens are valid for one hour from now.
    /// </summary>
    private string Tokens(string client)
    {
        var now = DateTime.UtcNow;
        var handler = new JwtSecurityTokenHandler();
        var access = handler.WriteToken(new JwtSecurityToken(Authority, null,
            _scope.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => new Claim("scope", s)).Append(new Claim("sub", "u1")), now, now.AddHours(1)));
        var epoch = new DateTimeOffset(now).ToUnixTimeSeconds().ToString();
        var identity = handler.WriteToken(new JwtSecurityToken(Authority, client, new[]
        {
            new Claim("sub", "u1"), new Claim("email", Email),
            new Claim("iat", epoch, ClaimValueTypes.Integer64), new Claim("auth_time", epoch, ClaimValueTypes.Integer64),
        }, now, now.AddHours(1)));
        // The refresh token handed out is always "refreshed".
        return Reply(access, identity, "refreshed");
    }

    /// <summary>
    /// id_token is left out entirely when null. expires_in 3600 matches the one-hour lifetime of
    /// the generated tokens.
    /// </summary>
    public static string Reply(string accessToken, string identityToken, string refreshToken) =>
        $$"""{"access_token":"{{accessToken}}",{{(identityToken == null ? "" : $"\"id_token\":\"{identityToken}\",")}}"refresh_token":"{{refreshToken}}","expires_in":3600,"token_type":"Bearer"}""";

    /// <summary>
    /// Closing makes the pending GetContextAsync throw, which ends Serve.
    /// </summary>
    public void Dispose() => _listener.Close();
}
