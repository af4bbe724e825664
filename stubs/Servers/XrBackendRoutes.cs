// Stand-in of the XR app's backend (the Unity scripts of 108_Pelberia), from the routes its client calls:
// - the version check (/xr/api/version/check: the live versions, the backend's addresses as this server is reached, and the
//   hosts the app checks, with the web socket /xr/ws the check connects to); 426 for a version below the live minimum;
// - the app's identity server at the host's root (/connect/token, /connect/revocation, /api/User/ForgotPassword,
//   /api/AccountDeletion/delete): the password grant checks the user's name and password and has the identity stand-in
//   (/auth, Identity.cs) give the tokens for a code it is handed; refresh tokens go to the identity stand-in as they come;
// - a plain stand-in of the Entra ID sign-in service (/xr/entra: authorize answers at once with a code for the user the
//   login hint names, token trades it with PKCE, or a refresh token, for tokens of its own);
// - the storage API (/xr/storage/api/v3): the signed-in user with their organisations and workspaces, their settings, a workspace's settings,
//   its files (listed by tags, read, thumbnails, uploaded with thumbnail and metadata, replaced, deleted), its meetings and
//   their minutes, PINs, the shared settings (validation constants, QR launch parameters) and analytics events (kept).
// Records come from Data/xr.json ("xrusers", "xrorganizations", "xrworkspaces", "xrfiles", "xrmeetings", "xrpins",
// "xrsettings", "xrqrlaunch", "xrversions", "xrusersettings"); the user and client themselves are the shared "users" and "clients".
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

public static class XrBackendRoutes
{
    private static readonly HttpClient Loopback = new();
    private const int EntraTokenSeconds = 3600;

    public static void Map(WebApplication app, Store store)
    {
        app.UseWebSockets();

        app.MapGet("/xr/api/version/check", (HttpRequest request) => VersionCheck(store, request));
        app.Map("/xr/ws", async (HttpContext context) =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
                return Results.BadRequest();
            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "host check", CancellationToken.None);
            return Results.Empty;
        });

        MapIdentity(app, store);
        MapEntra(app, store);
        MapStorage(app.MapGroup("/xr/storage/api/v3"), store);
    }

    private static string Root(HttpRequest request) => $"{request.Scheme}://{request.Host}";

    // ---- version check ----

    private static IResult VersionCheck(Store store, HttpRequest request)
    {
        var live = store.Find("xrversions", (string)request.Query["platform"]) ?? store.Find("xrversions", "default");
        if (live == null)
            return Results.NotFound();
        string version = request.Query["version"];
        if (CompareVersions(version, (string)live["minimumLiveVersion"]) < 0)
            return Results.Text($"Version {version} is no longer supported; update to {live["minimumLiveVersion"]} or later.", statusCode: 426);

        var root = Root(request);
        var host = request.Host.Host;
        var port = request.Host.Port ?? (request.IsHttps ? 443 : 80);
        var reply = (JObject)live.DeepClone();
        reply.Remove("Id");
        reply["identityServerBaseUrl"] = root + "/";
        reply["storageBaseUrl"] = root + "/xr/storage";
        reply["BackendEndpoints"] = new JObject
        {
            ["StorageUrl"] = root + "/xr/storage",
            ["PortalUrl"] = root + "/xr/portal",
            ["IdentityServerUrl"] = root + "/",
            ["EntraIdTokenUrl"] = root + "/xr/entra/redirect",
            ["EntraIdAuthorizeUrl"] = root + "/xr/entra/authorize",
        };
        // The hosts to check are the data's paths on this server.
        foreach (var check in reply["HostCheckListV2"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
        {
            check["DisplayHost"] = $"{host}:{port}";
            foreach (var endpoint in check["WssOrTcpEndpointChecks"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
            {
                endpoint["WssUrl"] = (request.IsHttps ? "wss://" : "ws://") + request.Host + (string)endpoint["WssUrl"];
                endpoint["TcpUrl"] = host;
                endpoint["TcpPort"] = port;
            }
            foreach (var endpoint in check["HttpGetEndpointChecks"]?.Children<JObject>() ?? Enumerable.Empty<JObject>())
                endpoint["Url"] = root + (string)endpoint["Url"];
        }
        return Wire.Json(reply);
    }

    private static int CompareVersions(string a, string b)
    {
        static int[] Parts(string v) => (v ?? "").Split('.').Select(p => int.TryParse(p, out var n) ? n : 0).Concat(new[] { 0, 0, 0 }).Take(3).ToArray();
        var (x, y) = (Parts(a), Parts(b));
        for (var i = 0; i < 3; i++)
            if (x[i] != y[i])
                return x[i].CompareTo(y[i]);
        return 0;
    }

    // ---- the app's identity server ----

    private static void MapIdentity(WebApplication app, Store store)
    {
        app.MapPost("/connect/token", async (HttpRequest request) =>
        {
            if (!request.HasFormContentType)
                return OAuthError("invalid_request");
            var form = await request.ReadFormAsync();
            var fields = form.ToDictionary(f => f.Key, f => (string)f.Value);
            if (form["grant_type"] != "password")
                return await ToIdentity(request, fields);

            var client = store.Find("clients", (string)form["client_id"]);
            if (client == null || (!string.IsNullOrEmpty((string)client["Secret"]) && (string)client["Secret"] != form["client_secret"]))
                return OAuthError("invalid_client", null, 401);
            var user = store.Find("users", (string)form["Username"], "Username");
            if (user == null || string.IsNullOrEmpty((string)user["Password"]) || (string)user["Password"] != form["Password"])
                return OAuthError("invalid_grant", "invalid_username_or_password");

            // A code of the identity stand-in's kind, which it trades for the tokens.
            var redirect = Root(request) + "/connect/token";
            var code = store.Add("grants", new JObject
            {
                ["Id"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant(),
                ["Kind"] = "code",
                ["Client"] = (string)client["Id"],
                ["User"] = (string)user["Id"],
                ["RedirectUri"] = redirect,
                ["Scopes"] = new JArray(((string)form["scope"] ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)),
                ["AuthTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                ["Expires"] = DateTimeOffset.UtcNow.AddMinutes(1).ToUnixTimeSeconds(),
            });
            return await ToIdentity(request, new Dictionary<string, string>
            {
                ["grant_type"] = "authorization_code",
                ["code"] = (string)code["Id"],
                ["redirect_uri"] = redirect,
                ["client_id"] = (string)client["Id"],
                ["client_secret"] = (string)form["client_secret"],
            });
        });

        app.MapPost("/connect/revocation", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var grant = store.Find("grants", (string)form["token"]);
            if (grant != null && (string)grant["Kind"] == "refresh" && (string)grant["Client"] == form["client_id"])
                store.Remove("grants", (string)grant["Id"]);
            return Results.Ok();
        });

        app.MapPost("/api/User/ForgotPassword", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            string email = form["Email"];
            if (string.IsNullOrWhiteSpace(email) || !System.Net.Mail.MailAddress.TryCreate(email, out _))
                return Results.BadRequest();
            var user = store.Find("users", email, "Username");
            store.Add("xrpasswordresets", new JObject
            {
                ["Email"] = email,
                ["User"] = (string)user?["Id"],
                ["Requested"] = DateTime.UtcNow,
            });
            return Results.Ok();
        });

        app.MapPost("/api/AccountDeletion/delete", (HttpRequest request) =>
        {
            var user = Caller(store, request);
            if (user == null)
                return Results.Unauthorized();
            store.Remove("users", (string)user["Id"]);
            store.Add("xraccountdeletions", new JObject { ["User"] = (string)user["Id"], ["Username"] = (string)user["Username"], ["Deleted"] = DateTime.UtcNow });
            return Results.Ok();
        });
    }

    /// <summary>Hands a token request to the identity stand-in and answers with its reply.</summary>
    private static async Task<IResult> ToIdentity(HttpRequest request, Dictionary<string, string> form)
    {
        using var response = await Loopback.PostAsync(Root(request) + "/auth/connect/token", new FormUrlEncodedContent(form));
        return Results.Content(await response.Content.ReadAsStringAsync(), "application/json", Encoding.UTF8, (int)response.StatusCode);
    }

    private static IResult OAuthError(string error, string description = null, int statusCode = 400)
    {
        var body = new JObject { ["error"] = error };
        if (description != null)
            body["error_description"] = description;
        return Wire.Json(body, statusCode);
    }

    /// <summary>The user the request's bearer token (of the identity stand-in or the Entra ID stand-in) belongs to, while it is valid.</summary>
    private static JObject Caller(Store store, HttpRequest request)
    {
        var claims = Wire.Claims(request);
        if (claims == null || (long?)claims["exp"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            return null;
        return store.Find("users", (string)claims["sub"]);
    }

    // ---- the Entra ID sign-in service ----

    private static void MapEntra(WebApplication app, Store store)
    {
        app.MapGet("/xr/entra/authorize", (HttpRequest request) =>
        {
            var query = request.Query;
            string redirect = query["redirect_uri"];
            if (!Uri.TryCreate(redirect, UriKind.Absolute, out _))
                return Results.BadRequest();
            var user = store.Find("users", (string)query["login_hint"], "Username");
            var xrUser = user == null ? null : store.Find("xrusers", (string)user["Id"]);
            if (xrUser == null || (string)xrUser["Idp"] != "ENTRAID")
                return Results.Redirect(redirect + "?error=access_denied&state=" + Uri.EscapeDataString((string)query["state"] ?? ""));
            var code = store.Add("xrentragrants", new JObject
            {
                ["Id"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant(),
                ["Kind"] = "code",
                ["User"] = (string)user["Id"],
                ["RedirectUri"] = redirect,
                ["CodeChallenge"] = (string)query["code_challenge"],
            });
            return Results.Redirect(redirect + "?code=" + code["Id"] + "&state=" + Uri.EscapeDataString((string)query["state"] ?? ""));
        });

        app.MapPost("/xr/entra/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            JObject grant;
            lock (store.Gate)
            {
                grant = store.Find("xrentragrants", (string)(form["grant_type"] == "refresh_token" ? form["refresh_token"] : form["code"]));
                if (grant != null)
                    store.Remove("xrentragrants", (string)grant["Id"]);
            }
            var ok = (string)form["grant_type"] switch
            {
                "authorization_code" => grant != null && (string)grant["Kind"] == "code" && (string)grant["RedirectUri"] == form["redirect_uri"]
                    && Wire.Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes((string)form["code_verifier"] ?? ""))) == (string)grant["CodeChallenge"],
                "refresh_token" => grant != null && (string)grant["Kind"] == "refresh",
                _ => false,
            };
            if (!ok)
                return OAuthError("invalid_grant");
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var refresh = store.Add("xrentragrants", new JObject
            {
                ["Id"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant(),
                ["Kind"] = "refresh",
                ["User"] = (string)grant["User"],
            });
            var payload = new JObject { ["iss"] = Root(request) + "/xr/entra", ["sub"] = (string)grant["User"], ["iat"] = now, ["exp"] = now + EntraTokenSeconds };
            return Wire.Json(new JObject
            {
                ["access_token"] = Wire.Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"none\",\"typ\":\"JWT\"}")) + "." + Wire.Base64Url(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None))) + ".",
                ["refresh_token"] = (string)refresh["Id"],
                ["expires_in"] = EntraTokenSeconds,
                ["token_type"] = "Bearer",
            });
        });
    }

    // ---- the storage API ----

    private static void MapStorage(RouteGroupBuilder api, Store store)
    {
        api.MapGet("/users/check-idp", (HttpRequest request) =>
        {
            var user = store.Find("users", (string)request.Query["email"], "Username");
            var xrUser = user == null ? null : store.Find("xrusers", (string)user["Id"]);
            if (xrUser == null)
                return Results.Text("NOT_FOUND", statusCode: 404);
            var idp = (string)xrUser["Idp"] == "ENTRAID" ? "ENTRAID" : "IDSRV";
            return Results.Text((bool?)xrUser["Confirmed"] == false ? idp + "_UNCONFIRMED" : idp);
        });

        api.MapGet("/users/me", (HttpRequest request) =>
        {
            var user = Caller(store, request);
            if (user == null)
                return Results.Unauthorized();
            var xrUser = store.Find("xrusers", (string)user["Id"]);
            var access = xrUser?["Access"]?.Children<JObject>().ToList() ?? new List<JObject>();
            var organisations = new JArray();
            foreach (var group in access.Select(a => (Access: a, Workspace: store.Find("xrworkspaces", (string)a["WorkspaceId"])))
                         .Where(a => a.Workspace != null)
                         .GroupBy(a => (string)a.Workspace["OrganizationId"]))
            {
                organisations.Add(new JObject
                {
                    ["OrganizationId"] = group.Key,
                    ["OrganizationName"] = (string)store.Find("xrorganizations", group.Key)?["Name"],
                    ["Workspaces"] = new JArray(group.Select(a => new JObject
                    {
                        ["OrganizationId"] = group.Key,
                        ["WorkspaceId"] = (string)a.Workspace["Id"],
                        ["WorkspaceDisplayName"] = (string)a.Workspace["DisplayName"],
                        ["Role"] = a.Access["Role"],
                        ["IsBuilder"] = a.Access["IsBuilder"] ?? false,
                        ["AutoJoinSpace"] = a.Access["AutoJoinSpace"] ?? "",
                        ["StartInTraining"] = a.Access["StartInTraining"] ?? false,
                        ["Lms"] = a.Workspace["Lms"],
                    })),
                });
            }
            return Wire.Json(new JObject
            {
                ["Username"] = (string)user["Username"],
                ["DisplayName"] = $"{user["First"]} {user["Last"]}".Trim(),
                ["UserAccessResponse"] = new JObject { ["organizationAccess"] = organisations, ["EditLocked"] = xrUser?["EditLocked"] ?? false },
            });
        });

        // The user's own settings (display name, avatar, browser settings, last workspace, ...), kept as the app sends them.
        api.MapGet("/users/me/settings", (HttpRequest request) =>
        {
            var user = Caller(store, request);
            if (user == null)
                return Results.Unauthorized();
            var settings = (JObject)store.Find("xrusersettings", (string)user["Id"])?.DeepClone() ?? new JObject();
            settings.Remove("Id");
            return Wire.Json(settings);
        });

        api.MapPut("/users/me/settings", async (HttpRequest request) =>
        {
            var user = Caller(store, request);
            if (user == null)
                return Results.Unauthorized();
            if (await Wire.Body(request) is not JObject settings)
                return Results.BadRequest();
            settings["Id"] = (string)user["Id"];
            lock (store.Gate)
            {
                if (!store.Replace("xrusersettings", settings))
                    store.Add("xrusersettings", settings);
            }
            return Results.Ok();
        });

        api.MapGet("/workspaces/{workspace}/settings", (HttpRequest request, string workspace) =>
            Member(store, request, workspace, out var ws) is { } refused ? refused : Wire.Json(ws["Settings"] ?? new JObject()));

        api.MapGet("/workspaces/{workspace}/files", (HttpRequest request, string workspace) =>
        {
            if (Member(store, request, workspace, out _) is { } refused)
                return refused;
            var tags = ((string)request.Query["tags"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            var files = store.Where("xrfiles", f => (string)f["workspaceIdentifier"] == workspace
                && tags.All(t => f["tags"]?.Values<string>().Contains(t, StringComparer.OrdinalIgnoreCase) == true));
            return Wire.Json(new JArray(files.Select(Listed)));
        });

        api.MapGet("/workspaces/{workspace}/files/{id}", (HttpRequest request, string workspace, string id) =>
            File(store, request, workspace, id, out var file) ?? Wire.Json(Listed(file)));

        api.MapGet("/workspaces/{workspace}/files/{id}/content", (HttpRequest request, string workspace, string id) =>
            File(store, request, workspace, id, out var file) ?? Results.Bytes(Bytes(file["Content"]), "application/octet-stream", (string)file["originalFileName"]));

        api.MapGet("/workspaces/{workspace}/files/{id}/thumbnail", (HttpRequest request, string workspace, string id) =>
            File(store, request, workspace, id, out var file) ?? (file["Thumbnail"] == null ? Results.NotFound() : Results.Bytes(Bytes(file["Thumbnail"]), "image/png")));

        api.MapPost("/workspaces/{workspace}/files", async (HttpRequest request, string workspace) =>
        {
            if (Member(store, request, workspace, out _) is { } refused)
                return refused;
            var file = await Uploaded(request, new JObject { ["workspaceIdentifier"] = workspace });
            return file == null ? Results.BadRequest("a multipart form with a file is expected") : Wire.Json(Listed(store.Add("xrfiles", file, "id")));
        });

        api.MapPut("/workspaces/{workspace}/files/{id}", async (HttpRequest request, string workspace, string id) =>
        {
            if (File(store, request, workspace, id, out var existing) is { } refused)
                return refused;
            var file = await Uploaded(request, existing);
            if (file == null)
                return Results.BadRequest("a multipart form with a file is expected");
            store.Replace("xrfiles", file, "id");
            return Wire.Json(Listed(file));
        });

        api.MapDelete("/workspaces/{workspace}/files/{id}", (HttpRequest request, string workspace, string id) =>
        {
            if (File(store, request, workspace, id, out _) is { } refused)
                return refused;
            store.Remove("xrfiles", id, "id");
            return Results.Ok();
        });

        api.MapGet("/workspaces/{workspace}/meetings", (HttpRequest request, string workspace) =>
            Member(store, request, workspace, out _) ?? Wire.Json(new JArray(store.Where("xrmeetings", m => (string)m["workspace"] == workspace))));

        api.MapPost("/workspaces/{workspace}/meetings/{id}/minutes", async (HttpRequest request, string workspace, string id) =>
        {
            if (Member(store, request, workspace, out _) is { } refused)
                return refused;
            var meeting = store.Find("xrmeetings", id, "id");
            if (meeting == null || (string)meeting["workspace"] != workspace)
                return Results.NotFound();
            var fileId = (string)(await Wire.Body(request))?["fileId"];
            var file = store.Find("xrfiles", fileId, "id");
            if (file == null || (string)file["workspaceIdentifier"] != workspace)
                return Results.BadRequest("no such file in the workspace");
            lock (store.Gate)
            {
                if (meeting["minutes"] is not JArray minutes)
                    meeting["minutes"] = minutes = new JArray();
                minutes.Add(new JObject { ["fileId"] = fileId, ["fileName"] = (string)file["originalFileName"], ["added"] = DateTime.UtcNow });
            }
            return Wire.Json(meeting);
        });

        api.MapGet("/pins/{pin}", (HttpRequest request, string pin) =>
        {
            if (Caller(store, request) == null)
                return Results.Unauthorized();
            var record = store.Find("xrpins", pin);
            return record == null
                ? Results.NotFound($"PIN {pin} is not known.")
                : Wire.Json(new JObject { ["SpaceId"] = record["SpaceId"], ["MultiuserTrainingId"] = record["MultiuserTrainingId"] });
        });

        api.MapGet("/settings/validation-constants", () =>
            store.Find("xrsettings", "validation-constants")?["Value"] is { } value ? Wire.Json(value) : Results.NotFound());

        api.MapGet("/settings/qr-launch-parameters/{backendId}", (string backendId) =>
            store.Find("xrqrlaunch", backendId) is { } record ? Wire.Json(record["Parameters"]) : Results.NotFound());

        api.MapPost("/analytics/events", async (HttpRequest request) =>
        {
            if (await Wire.Body(request) is not JArray events)
                return Results.BadRequest();
            foreach (var e in events.Children<JObject>())
                store.Add("xranalytics", e);
            return Results.Ok();
        });
    }

    /// <summary>401 without a valid token, 403 for a workspace the user has no access to; null when the caller may use it.</summary>
    private static IResult Member(Store store, HttpRequest request, string workspace, out JObject ws)
    {
        ws = null;
        var user = Caller(store, request);
        if (user == null)
            return Results.Unauthorized();
        var access = store.Find("xrusers", (string)user["Id"])?["Access"]?.Children<JObject>();
        if (access?.Any(a => (string)a["WorkspaceId"] == workspace) != true)
            return Results.StatusCode(403);
        ws = store.Find("xrworkspaces", workspace);
        return ws == null ? Results.NotFound() : null;
    }

    private static IResult File(Store store, HttpRequest request, string workspace, string id, out JObject file)
    {
        file = null;
        if (Member(store, request, workspace, out _) is { } refused)
            return refused;
        file = store.Find("xrfiles", id, "id");
        return file == null || (string)file["workspaceIdentifier"] != workspace ? Results.NotFound() : null;
    }

    /// <summary>A file as the app lists it: without its content and thumbnail.</summary>
    private static JObject Listed(JObject file)
    {
        var listed = (JObject)file.DeepClone();
        listed.Remove("Content");
        listed.Remove("Thumbnail");
        return listed;
    }

    /// <summary>Content kept as text, or as "base64:…" for bytes.</summary>
    private static byte[] Bytes(JToken content)
    {
        var text = (string)content ?? "";
        return text.StartsWith("base64:") ? Convert.FromBase64String(text[7..]) : Encoding.UTF8.GetBytes(text);
    }

    /// <summary>The uploaded file's record: the form's file, thumbnail, metadata, tags and payload over the given record.</summary>
    private static async Task<JObject> Uploaded(HttpRequest request, JObject over)
    {
        if (!request.HasFormContentType)
            return null;
        var form = await request.ReadFormAsync();
        var upload = form.Files["file"];
        if (upload == null)
            return null;
        var content = await Read(upload);
        var file = (JObject)over.DeepClone();
        string fileName = form["fileName"];
        if (string.IsNullOrEmpty(fileName))
            fileName = upload.FileName;
        file["fileName"] = Path.GetFileNameWithoutExtension(fileName);
        file["originalFileName"] = fileName;
        file["fileExtension"] = Path.GetExtension(fileName).TrimStart('.');
        file["fileSize"] = content.Length;
        file["md5"] = Convert.ToHexString(MD5.HashData(content)).ToLowerInvariant();
        file["lastModified"] = DateTime.UtcNow.ToString("yyyy-MM-dd");
        file["lastModifiedWithTime"] = DateTime.UtcNow.ToString("o");
        file["tags"] = new JArray(((string)form["tags"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries));
        if (form.ContainsKey("payload"))
            file["Payload"] = (string)form["payload"];
        file["Content"] = "base64:" + Convert.ToBase64String(content);
        if (form.Files["thumbnail"] is { } thumbnail)
            file["Thumbnail"] = "base64:" + Convert.ToBase64String(await Read(thumbnail));
        if (form.Files["metadata"] is { } metadata)
            file["MetaData"] = JToken.Parse(Encoding.UTF8.GetString(await Read(metadata)));
        return file;
    }

    private static async Task<byte[]> Read(IFormFile file)
    {
        using var memory = new MemoryStream();
        await file.CopyToAsync(memory);
        return memory.ToArray();
    }
}
