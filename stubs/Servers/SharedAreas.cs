// Stand-in of the shared areas of the Pelberia web API (security, config storages, sport, health checks, log and telemetry sinks).
// The security, config and sport areas answer only a caller with a live bearer token of a known user; their
// records are the store's "users", "fingerprints", "applicationstorages", "sports", "leagues", "seasons" and "teams".
// What the log and telemetry sinks receive is kept in "logs" and "telemetry".
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

public static class SharedAreas
{
    /// <summary>LanvaLix.Config.ApplicationId: the paths name the application, the bodies carry its number.</summary>
    private static readonly Dictionary<string, int> ApplicationIds = new(StringComparer.OrdinalIgnoreCase)
    {
        ["AdvancedTaggingReport"] = 0, ["PelberiaEditor"] = 1, ["BaseballClient"] = 2, ["Sport"] = 3,
        ["BaseballTeamLogger"] = 4, ["BasketballTeamSite"] = 6, ["WebOps"] = 7, ["BasketballLoggerClient"] = 9,
        ["LoggerDashboard"] = 10, ["OpsLogger"] = 11, ["MobileClient"] = 12,
    };

    public static void Map(WebApplication app, Store store)
    {
        MapHealth(app);
        MapSinks(app, store);
        MapSecurity(SignedIn(app.MapGroup("/security/api"), store), store);
        MapConfig(SignedIn(app.MapGroup("/config/api"), store), store);
        MapSport(SignedIn(app.MapGroup("/sport/api"), store), store);
    }

    private static void MapHealth(WebApplication app)
    {
        // The Editor holds back every data query until this answers 2xx; Baseball checks its two at sign-in.
        app.MapMethods("/editor/api/health", new[] { "OPTIONS" }, () => Results.Ok());
        app.MapMethods("/sport/api/health", new[] { "HEAD", "GET" }, () => Results.Ok());
        app.MapMethods("/baseball/api/health", new[] { "HEAD", "GET" }, () => Results.Ok());
    }

    private static void MapSinks(WebApplication app, Store store)
    {
        async Task<IResult> Keep(HttpRequest request, string collection)
        {
            using var buffer = new MemoryStream();
            await request.Body.CopyToAsync(buffer);
            var bytes = buffer.ToArray();
            JToken body;
            try
            {
                body = request.ContentType?.Contains("protobuf") == true ? null : JToken.Parse(System.Text.Encoding.UTF8.GetString(bytes));
            }
            catch (Newtonsoft.Json.JsonException)
            {
                body = null;
            }
            store.Add(collection, new JObject
            {
                ["Path"] = request.Path.Value,
                ["ContentType"] = request.ContentType,
                ["UserId"] = Wire.UserId(request),
                ["Received"] = DateTime.UtcNow,
                ["Length"] = bytes.Length,
                ["Body"] = body ?? Convert.ToBase64String(bytes),
            });
            return Results.Ok();
        }

        app.MapPost("/logs", (HttpRequest request) => Keep(request, "logs"));
        app.MapPost("/logging-proxy/api/logging-proxy/editor", (HttpRequest request) => Keep(request, "logs"));
        app.MapPost("/telemetry/v1/logs", (HttpRequest request) => Keep(request, "telemetry"));
        app.MapPost("/telemetry/v1/metrics", (HttpRequest request) => Keep(request, "telemetry"));
        // The programs re-send stored telemetry to the telemetry base address followed by the path it was first sent to.
        app.MapPost("/telemetry/telemetry/v1/{kind}", (HttpRequest request) => Keep(request, "telemetry"));
    }

    private static void MapSecurity(RouteGroupBuilder security, Store store)
    {
        security.MapGet("/users/GetMe", (HttpRequest request) => Wire.Ok(Caller(store, request)));

        security.MapGet("/users/TeamUsers/status/{status}", (HttpRequest request, string status) =>
        {
            var team = Id(Caller(store, request)["Team"]);
            var active = string.Equals(status, "Active", StringComparison.OrdinalIgnoreCase) || status == "1";
            return Wire.Paged(store.Where("users", u => team != null && Id(u["Team"]) == team && (!active || (DateTime?)u["Expires"] > DateTime.UtcNow))
                .Select(u => new JObject
                {
                    ["Id"] = u["Id"], ["Iid"] = u["Iid"], ["First"] = u["First"], ["Last"] = u["Last"],
                    ["Userid"] = u["Iid"], ["Username"] = u["Username"], ["Team"] = u["Team"],
                }), request);
        });

        security.MapGet("/users/{id}", (string id) => Found(store.Find("users", id), "user"));

        // The caller's refresh tokens of outside identity servers (the SACS login's), by client id: found or 404.
        security.MapGet("/clients/{clientId}/external-refresh-tokens-existence", (HttpRequest request, string clientId) =>
            store.Where("externalrefreshtokens", t => (string)t["UserId"] == Wire.UserId(request) && (string)t["ClientId"] == clientId).Any()
                ? Wire.Ok() : Results.NotFound());

        security.MapPost("/fingerprints", async (HttpRequest request) =>
        {
            var fingerprint = Plain(await Wire.Body(request)) as JObject ?? new JObject();
            fingerprint["UserId"] = Wire.UserId(request);
            fingerprint["Received"] = DateTime.UtcNow;
            store.Add("fingerprints", fingerprint);
            return Wire.Ok();
        });
    }

    private static void MapConfig(RouteGroupBuilder config, Store store)
    {
        const string storages = "applicationstorages";

        // The user's own storages and those their owners shared with the user (a permission naming the user).
        config.MapGet("/{userId}/{appId}/{directory}/applicationstorages", (HttpRequest request, string userId, string appId, string directory) =>
            Wire.Paged(store.Where(storages, s => ((string)s["Userid"] == userId
                || (s["Permissions"] as JArray ?? new JArray()).Any(p => (string)p["UserId"] == userId)) && InDirectory(s, appId, directory)), request));

        config.MapGet("/teams/{teamId}/{appId}/{directory}/applicationstorages", (HttpRequest request, string teamId, string appId, string directory) =>
            Wire.Paged(store.Where(storages, s => TeamOf(store, s) == teamId && InDirectory(s, appId, directory)), request));

        // A storage tied to no user or team.
        config.MapGet("/{appId}/{directory}/applicationstorages", (string appId, string directory) =>
            Wire.Ok(store.Where(storages, s => string.IsNullOrEmpty((string)s["Userid"]) && InDirectory(s, appId, directory)).LastOrDefault()));

        config.MapGet("/applicationstorages", (HttpRequest request) => Wire.Paged(store.All(storages), request));
        config.MapGet("/applicationstorages/{id}", (string id) => Found(store.Find(storages, id), "application storage"));
        config.MapPost("/applicationstorages/bulk/get", async (HttpRequest request) =>
            Wire.Paged(ByIds(store, storages, await Wire.Body(request)), request));

        config.MapPost("/applicationstorages", async (HttpRequest request) =>
        {
            if (Plain(await Wire.Body(request)) is not JObject storage)
                return Wire.Fail("An application storage is expected.");
            if (!string.IsNullOrEmpty((string)storage["Id"]) && store.Find(storages, (string)storage["Id"]) != null)
                return Wire.Fail($"Application storage {storage["Id"]} exists already.");
            var caller = Caller(store, request);
            storage["Owner"] = new JObject { ["Id"] = caller["Id"], ["Iid"] = caller["Iid"], ["Team"] = caller["Team"] == null ? null : new JObject { ["Id"] = Id(caller["Team"]) } };
            storage["Updated"] = DateTime.UtcNow;
            return Wire.Ok((string)store.Add(storages, storage)["Id"]);
        });

        // Several storages stored or changed at once (Baseball's configuration provider): their ids, in order.
        config.MapMethods("/applicationstorages/bulk", new[] { "POST", "PUT" }, async (HttpRequest request) =>
        {
            var list = (Plain(await Wire.Body(request)) as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            var caller = Caller(store, request);
            foreach (var storage in list)
            {
                storage["Owner"] = new JObject { ["Id"] = caller["Id"], ["Iid"] = caller["Iid"], ["Team"] = caller["Team"] == null ? null : new JObject { ["Id"] = Id(caller["Team"]) } };
                storage["Updated"] = DateTime.UtcNow;
                if (store.Find(storages, (string)storage["Id"] ?? "") is { } stored)
                    store.Replace(storages, storage);
                else
                    store.Add(storages, storage);
            }
            return Wire.Ok(new JArray(list.Select(s => s["Id"])));
        });

        config.MapPut("/applicationstorages", async (HttpRequest request) =>
        {
            if (Plain(await Wire.Body(request)) is not JObject storage)
                return Wire.Fail("An application storage is expected.");
            var stored = store.Find(storages, (string)storage["Id"]);
            if (stored == null)
                return Wire.Fail($"Application storage {storage["Id"]} not found.");
            storage["Owner"] = stored["Owner"];
            storage["Updated"] = DateTime.UtcNow;
            store.Replace(storages, storage);
            return Wire.Ok();
        });

        config.MapDelete("/applicationstorages/bulk", async (HttpRequest request) =>
        {
            var ids = (await Wire.Body(request) as JArray ?? new JArray()).Select(id => (string)id).ToList();
            return ids.Count(id => store.Remove(storages, id)) == ids.Count ? Wire.Ok() : Wire.Fail("Some application storages were not found.");
        });

        config.MapDelete("/applicationstorages/{id}", (string id) =>
            store.Remove(storages, id) ? Wire.Ok() : Wire.Fail($"Application storage {id} not found."));
    }

    private static void MapSport(RouteGroupBuilder sport, Store store)
    {
        // A team's games, of a season and, where asked, of one competition.
        sport.MapGet("/teams/{team}/games", (HttpRequest request, string team) =>
        {
            string season = request.Query["seasonId"], competition = request.Query["competitionId"];
            return Wire.Paged(store.Where("games", g => (Id(g["HomeTeam"]) == team || Id(g["AwayTeam"]) == team)
                && (string.IsNullOrEmpty(season) || Id(g["Season"]) == season)
                && (string.IsNullOrEmpty(competition) || Id(g["Competition"]) == competition)), request);
        });
        foreach (var name in new[] { "sports", "leagues", "seasons", "teams" })
        {
            sport.MapGet($"/{name}", (HttpRequest request) =>
                Wire.Paged(store.Where(name, d => In(d["League"], Ids(request.Query, "leagueids"))), request));
            sport.MapGet($"/{name}/{{id}}", (string id) => Found(store.Find(name, id), name.TrimEnd('s')));
            sport.MapPost($"/{name}/bulk/get", async (HttpRequest request) => Wire.Paged(ByIds(store, name, await Wire.Body(request)), request));
        }
        sport.MapGet("/sports/{id}/metadata", (string id) => Found(store.Find("sports", id), "sport"));
        sport.MapGet("/teams/{id}/include-deleted", (string id) => Found(store.Find("teams", id), "team"));

        // The lists under a parent: sports/{s}/leagues, leagues/{l}/seasons, divisions/{d}/teams, ...
        foreach (var (parent, field, children) in new[]
        {
            ("sports", "Sport", "leagues"), ("sports", "Sport", "seasons"), ("leagues", "League", "seasons"),
            ("leagues", "League", "teams"), ("conferences", "Conference", "teams"), ("divisions", "Division", "teams"),
        })
            sport.MapGet($"/{parent}/{{id}}/{children}", (HttpRequest request, string id) =>
                Wire.Paged(store.Where(children, d => Id(d[field]) == id), request));

        // Teams of a sport; userTeamOwned keeps those the caller's team made.
        sport.MapGet("/sports/{id}/teams", (HttpRequest request, string id) =>
        {
            var ownerTeam = request.Query["userTeamOwned"] == "true" ? Id(Caller(store, request)["Team"]) : null;
            return Wire.Paged(store.Where("teams", t => Id(t["Sport"]) == id && (ownerTeam == null || Id(t["Owner"]?["Team"]) == ownerTeam)), request);
        });

        // The league lists posted as a GetByLeaguesRequest, paged by its Skip and Take.
        foreach (var children in new[] { "seasons", "teams" })
            sport.MapPost($"/leagues/{children}", async (HttpRequest request) =>
            {
                var body = await Wire.Body(request) ?? new JObject();
                var leagues = (body["LeagueIds"] as JArray)?.Values<string>().ToArray() ?? Array.Empty<string>();
                var iids = (body["LeagueIids"] as JArray)?.Values<long>().ToArray() ?? Array.Empty<long>();
                var items = store.Where(children, d => leagues.Contains(Id(d["League"])) || iids.Contains((long?)d["League"]?["Iid"] ?? -1)).ToList();
                var skip = (int?)body["Skip"] ?? 0;
                var take = (int?)body["Take"] ?? 0;
                if (take <= 0)
                    take = items.Count;
                return Wire.Json(new JObject
                {
                    ["Failed"] = false, ["Errors"] = new JArray(), ["Result"] = new JArray(items.Skip(skip).Take(take)), ["TotalRecords"] = items.Count,
                });
            });

        sport.MapGet("/teams/search", (HttpRequest request) =>
        {
            var q = request.Query;
            return Wire.Paged(store.Where("teams", t => In(t["Sport"], Ids(q, "sportid")) && In(t["League"], Ids(q, "leagueid"))
                && In(t["Division"], Ids(q, "divisionid")) && In(t["Conference"], Ids(q, "conferenceid"))), request);
        });

        foreach (var route in new[] { "searchByMultipleParams", "publicsearchbymultipleparams" })
            sport.MapGet($"/teams/{route}", (HttpRequest request) =>
            {
                var q = request.Query;
                string name = q["teamname"];
                return Wire.Paged(store.Where("teams", t => In(t["Sport"], Ids(q, "sportid")) && In(t["League"], Ids(q, "leagueids"))
                    && In(t["Division"], Ids(q, "divisionids")) && In(t["Conference"], Ids(q, "conferenceids"))
                    && In(t["Group"], Ids(q, "permissiongroupids"))
                    && (string.IsNullOrEmpty(name) || new[] { "Name", "FullName", "Abbreviation" }.Any(f => ((string)t[f])?.Contains(name, StringComparison.OrdinalIgnoreCase) == true))), request);
            });

        // For each external id asked for, the teams that carry it for that source.
        sport.MapPost("/teams/externalids/{type}", async (HttpRequest request, string type) =>
        {
            var ids = (await Wire.Body(request) as JArray)?.Values<string>().ToList() ?? new List<string>();
            return Wire.Json(new JArray(ids.Select(id => new JObject
            {
                ["Key"] = id,
                ["Value"] = new JArray(store.Where("teams", t => t["ExternalSourceIds"] is JArray sources
                    && sources.Any(s => (string)s["Value"] == id && (string)s["Type"] == type))),
            })));
        });

        sport.MapPost("/teams", async (HttpRequest request) =>
        {
            if (Plain(await Wire.Body(request)) is not JObject team)
                return Wire.Fail("A team is expected.");
            var caller = Caller(store, request);
            team["Owner"] = new JObject { ["Id"] = caller["Id"], ["Iid"] = caller["Iid"], ["Team"] = caller["Team"] == null ? null : new JObject { ["Id"] = Id(caller["Team"]) } };
            team["Updated"] = DateTime.UtcNow;
            return Wire.Ok((string)store.Add("teams", team)["Id"]);
        });

        sport.MapPut("/teams/bulk", async (HttpRequest request) =>
        {
            var teams = (Plain(await Wire.Body(request)) as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
            var missing = teams.Where(t => store.Find("teams", (string)t["Id"]) == null).Select(t => $"Team {t["Id"]} not found.").ToArray();
            if (missing.Length > 0)
                return Wire.Fail(missing);
            foreach (var team in teams)
            {
                team["Owner"] = store.Find("teams", (string)team["Id"])["Owner"];
                team["Updated"] = DateTime.UtcNow;
                store.Replace("teams", team);
            }
            return Wire.Ok();
        });

        sport.MapDelete("/teams/{id}", (string id) => store.Remove("teams", id) ? Wire.Ok() : Wire.Fail($"Team {id} not found."));
    }

    /// <summary>Lets through only a caller whose bearer token names a known user and has not expired (401 otherwise).</summary>
    internal static RouteGroupBuilder SignedIn(RouteGroupBuilder group, Store store)
    {
        group.AddEndpointFilter(async (context, next) =>
        {
            var claims = Wire.Claims(context.HttpContext.Request);
            var known = claims != null && (long?)claims["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                && store.Find("users", (string)claims["sub"] ?? "") != null;
            return known ? await next(context) : Results.Unauthorized();
        });
        return group;
    }

    internal static JObject Caller(Store store, HttpRequest request) => store.Find("users", Wire.UserId(request));

    internal static string Id(JToken reference) => reference is JObject ? (string)reference["Id"] : null;

    /// <summary>The values of a query key, given plain or indexed (leagueids[0], leagueids[1], ...).</summary>
    private static string[] Ids(IQueryCollection query, string key) =>
        query.Where(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase) || p.Key.StartsWith(key + "[", StringComparison.OrdinalIgnoreCase))
            .SelectMany(p => p.Value.ToArray()).Where(v => !string.IsNullOrEmpty(v)).ToArray();

    /// <summary>True where no ids are asked for, or the reference points at one of them.</summary>
    private static bool In(JToken reference, string[] ids) => ids.Length == 0 || ids.Contains(Id(reference), StringComparer.OrdinalIgnoreCase);

    private static IEnumerable<JObject> ByIds(Store store, string collection, JToken ids)
    {
        var wanted = (ids as JArray)?.Values<string>().ToList() ?? new List<string>();
        return store.Where(collection, d => wanted.Contains((string)d["Id"], StringComparer.OrdinalIgnoreCase));
    }

    private static IResult Found(JObject document, string what) => document == null ? Wire.Fail($"The {what} was not found.") : Wire.Ok(document);

    private static bool InDirectory(JObject storage, string appId, string directory)
    {
        var stored = storage["Appid"];
        var sameApp = stored?.Type == JTokenType.Integer
            ? ApplicationIds.TryGetValue(appId, out var number) && (int)stored == number || appId == (string)stored
            : string.Equals((string)stored, appId, StringComparison.OrdinalIgnoreCase);
        return sameApp && string.Equals((string)storage["Directoryname"], directory, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The team a storage belongs to: its owner's, else that of the user it was stored for.</summary>
    private static string TeamOf(Store store, JObject storage) =>
        Id(storage["Owner"]?["Team"]) ?? Id(store.Find("users", (string)storage["Userid"] ?? "")?["Team"]);

    /// <summary>A posted document as stored: the "$type" names the client writes on every object are dropped.</summary>
    private static JToken Plain(JToken token)
    {
        if (token is JContainer container)
            foreach (var property in container.Descendants().OfType<JProperty>().Where(p => p.Name == "$type").ToList())
                property.Remove();
        return token;
    }
}
