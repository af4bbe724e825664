// Stand-in of Baseball's data routes, as 064's web providers call them through 020's commands: the user-scoped
// leagues, seasons and teams of the sport area, the games (of the caller's team, searched, by ids), players by ids, and the baseball
// area's game players, umpires, consolidated (play-by-play) events, players' rosters and player/team search. The records are the store's "leagues",
// "seasons", "teams" and "games" (shared with the other programs), "players", "baseballgameplayers",
// "baseballgameumpires", "baseballevents" (BaseballEventEntity documents: pitches with their metrics, plate
// appearance results, batted balls with the fielders' touches) and "baseballannotations", seeded from Data/baseball.json.
using Newtonsoft.Json.Linq;
using static Pelberia.Servers.SharedAreas;

namespace Pelberia.Servers;

public static class BaseballRoutes
{
    /// <summary>LanvaLix.Sport.GameStatus in order: the client may post the statuses by number or by name.</summary>
    private static readonly string[] GameStatuses =
    {
        "None", "Unknown", "CompletedEarly", "Final", "InProgress", "Postponed", "PreGame", "Preview", "Warmup", "Cancelled",
        "GameOver", "DelayedStart", "Delayed",
    };

    public static void Map(WebApplication app, Store store)
    {
        MapSport(SharedAreas.SignedIn(app.MapGroup("/sport/api"), store), store);
        MapBaseball(SharedAreas.SignedIn(app.MapGroup("/baseball/api"), store), store);
    }

    private static void MapSport(RouteGroupBuilder sport, Store store)
    {
        sport.MapGet("/sports/{sport}/leagues/userscoped", (HttpRequest request, string sport) =>
        {
            var leagues = UserLeagues(store, request);
            return Wire.Paged(store.Where("leagues", l => Id(l["Sport"]) == sport && leagues.Contains((string)l["Id"])), request);
        });

        sport.MapGet("/leagues/{league}/seasons/userscoped", (HttpRequest request, string league) =>
            Wire.Paged(UserLeagues(store, request).Contains(league) ? store.Where("seasons", s => Id(s["League"]) == league) : Enumerable.Empty<JObject>(), request));

        // The teams of the sport in the season's league, where the caller may see that league.
        sport.MapGet("/sports/{sport}/teams/userscoped", (HttpRequest request, string sport) =>
        {
            var season = store.Find("seasons", (string)request.Query["seasonId"] ?? "");
            var leagues = UserLeagues(store, request);
            return Wire.Paged(store.Where("teams", t => Id(t["Sport"]) == sport && leagues.Contains(Id(t["League"]))
                && (season == null || Id(t["League"]) == Id(season["League"]))), request);
        });

        // The games of the caller's team whose status is one of those posted.
        sport.MapPost("/games/status/multiple/currentuserteam", async (HttpRequest request) =>
        {
            var statuses = (await Wire.Body(request) as JArray ?? new JArray()).Select(StatusName).ToHashSet(StringComparer.OrdinalIgnoreCase);
            var team = Id(Caller(store, request)?["Team"]);
            return Wire.Paged(store.Where("games", g => team != null && (Id(g["HomeTeam"]) == team || Id(g["AwayTeam"]) == team)
                && statuses.Contains(StatusName(g["Status"]))).OrderByDescending(g => (DateTime?)g["Date"]), request);
        });

        sport.MapGet("/games/search", (HttpRequest request) =>
        {
            var q = request.Query;
            string sportId = q["sportId"];
            var teams = Ids(q, "teamIds");
            var opponents = Ids(q, "team2Ids");
            var begin = DateTime.TryParse(q["beginDate"], out var b) ? b.Date : (DateTime?)null;
            var end = DateTime.TryParse(q["endDate"], out var e) ? e.Date.AddDays(1) : (DateTime?)null;
            bool Plays(JObject g, string[] ids) => ids.Length == 0 || ids.Contains(Id(g["HomeTeam"])) || ids.Contains(Id(g["AwayTeam"]));
            return Wire.Paged(store.Where("games", g => (string.IsNullOrEmpty(sportId) || Id(g["Sport"]) == sportId)
                && In(g["League"], Ids(q, "leagueIds")) && In(g["Season"], Ids(q, "seasonIds"))
                && Plays(g, teams) && Plays(g, opponents)
                && (begin == null || (DateTime)g["Date"] >= begin) && (end == null || (DateTime)g["Date"] < end))
                .OrderBy(g => (DateTime?)g["Date"]), request);
        });

        sport.MapPost("/players/bulk/get", async (HttpRequest request) => Wire.Paged(ByIds(store, "players", await Wire.Body(request)), request));
        sport.MapPost("/games/bulk/get", async (HttpRequest request) => Wire.Paged(ByIds(store, "games", await Wire.Body(request)), request));
        sport.MapGet("/games/iid/{iid}", (uint iid) => Found(store.Where("games", g => (uint?)g["Iid"] == iid).FirstOrDefault(), "game"));
        sport.MapGet("/games/public/{id}", (string id) => Found(store.Find("games", id), "game"));
        sport.MapGet("/games/{id}", (string id) => Found(store.Find("games", id), "game"));
        sport.MapGet("/games/{id}/linked", (HttpRequest request, string id) =>
            Wire.Paged(store.Where("games", g => Id(g["LinkedGame"]) == id), request));

        // The annotations of the documents posted (games, sessions), by the id they name.
        sport.MapPost("/annotations/getbyparent/{type}", async (HttpRequest request, string type) =>
        {
            var ids = (await Wire.Body(request) as JArray)?.Values<string>().ToHashSet() ?? new HashSet<string>();
            return Wire.Paged(store.Where("baseballannotations", a => ids.Contains((string)a["GameId"] ?? Id(a["Parent"]) ?? "")), request);
        });
    }

    private static void MapBaseball(RouteGroupBuilder baseball, Store store)
    {
        baseball.MapGet("/games/{game}/gameplayers", (HttpRequest request, string game) =>
            Wire.Paged(store.Where("baseballgameplayers", p => Id(p["Game"]) == game), request));
        baseball.MapPost("/gameplayers/bulk/get", async (HttpRequest request) =>
            Wire.Paged(ByIds(store, "baseballgameplayers", await Wire.Body(request)), request));
        baseball.MapGet("/games/{game}/gameumpires", (HttpRequest request, string game) =>
            Wire.Paged(store.Where("baseballgameumpires", p => Id(p["Game"]) == game), request));

        // A game's events of one data source in game order; onlyAtbats keeps each plate appearance's last event.
        foreach (var route in new[] { "consolidatedevents", "publicconsolidatedevents" })
            baseball.MapGet($"/games/{{game}}/{{source}}/{route}", (HttpRequest request, string game, string source) =>
            {
                var onlyAtbats = string.Equals(request.Query["onlyAtbats"], "true", StringComparison.OrdinalIgnoreCase);
                return Wire.Paged(GameEvents(store, game, source).Where(e => !onlyAtbats || (bool?)e["LastEventInAtbat"] == true), request);
            });
        foreach (var route in new[] { "bulk", "publicbulk" })
            baseball.MapPost($"/consolidatedevents/{route}/get", async (HttpRequest request) =>
                Wire.Paged(ByIds(store, "baseballevents", await Wire.Body(request)).Select(e => WithGame(store, e)), request));
        // The roster rows of the posted players: each player on his stored team, in its league, as its latest roster.
        baseball.MapPost("/players/roster/bulk/get", async (HttpRequest request) =>
            Wire.Paged(ByIds(store, "players", await Wire.Body(request)).Select(p => (Player: p, Team: store.Find("teams", Id(p["Team"]) ?? "")))
                .Select(r => new JObject
                {
                    ["Id"] = $"roster-{r.Player["Id"]}", ["Team"] = r.Player["Team"], ["Position"] = r.Player["DefaultPosition"], ["Number"] = r.Player["Number"],
                    ["Sport"] = r.Player["Sport"], ["League"] = r.Team?["League"], ["IsLatest"] = true, ["Player"] = r.Player,
                }), request));
        MapSearch(baseball, store);
    }

    /// <summary>
    /// The player and team suggestions: stored players (pitchers only for the Pitcher type) and teams of the sport whose
    /// names contain the text, narrowed by league and team, best score (name starting with the text) first.
    /// </summary>
    private static void MapSearch(RouteGroupBuilder baseball, Store store)
    {
        baseball.MapGet("/search/players", (HttpRequest request) =>
        {
            var q = request.Query;
            string text = q["text"], type = q["playerType"], league = q["leagueId"], team = q["teamId"];
            var hits = store.Where("players", p => Id(p["Sport"]) == (string)q["sportId"]
                    && (type != "Pitcher" || (string)p["DefaultPosition"]?["Name"] == "Pitcher")
                    && (string.IsNullOrEmpty(team) || Id(p["Team"]) == team))
                .Select(p => (Player: p, Team: store.Find("teams", Id(p["Team"]) ?? ""), Score: Score(text, (string)p["FirstName"], (string)p["LastName"], (string)p["Name"])))
                .Where(h => h.Score > 0 && (string.IsNullOrEmpty(league) || Id(h.Team?["League"]) == league))
                .OrderByDescending(h => h.Score)
                .Select(h => new JObject
                {
                    ["PlayerId"] = h.Player["Id"], ["FirstName"] = h.Player["FirstName"], ["LastName"] = h.Player["LastName"],
                    ["Position"] = h.Player["DefaultPosition"]?["Name"], ["Bats"] = h.Player["Bats"], ["Throws"] = h.Player["Throws"],
                    ["JerseyNumber"] = h.Player["Number"], ["LeagueRef"] = LeagueRef(h.Team), ["LastPlayedSeasonRef"] = SeasonRef(store, h.Team),
                    ["TeamRef"] = h.Team == null ? null : new JObject { ["Id"] = h.Team["Id"], ["Iid"] = h.Team["Iid"], ["Name"] = h.Team["Name"], ["Abbr"] = h.Team["Abbreviation"] },
                    ["ResultScore"] = h.Score,
                });
            return Wire.Paged(hits, request);
        });
        baseball.MapGet("/search/teams", (HttpRequest request) =>
        {
            var q = request.Query;
            string text = q["text"], league = q["leagueId"];
            var hits = store.Where("teams", t => Id(t["Sport"]) == (string)q["sportId"] && (string.IsNullOrEmpty(league) || Id(t["League"]) == league))
                .Select(t => (Team: t, Score: Score(text, (string)t["Name"], (string)t["FullName"], (string)t["Abbreviation"])))
                .Where(h => h.Score > 0)
                .OrderByDescending(h => h.Score)
                .Select(h => new JObject
                {
                    ["LeagueRef"] = LeagueRef(h.Team), ["LastPlayedSeasonRef"] = SeasonRef(store, h.Team),
                    ["TeamRef"] = new JObject { ["Id"] = h.Team["Id"], ["Iid"] = h.Team["Iid"], ["Name"] = h.Team["Name"], ["NameAbbr"] = h.Team["Abbreviation"] },
                    ["ResultScore"] = h.Score,
                });
            return Wire.Paged(hits, request);
        });
    }

    /// <summary>1 where a name starts with the text, 0.5 where one contains it, else 0.</summary>
    private static double Score(string text, params string[] names)
    {
        if (string.IsNullOrWhiteSpace(text))
            return 0;
        text = text.Trim();
        if (names.Any(n => n?.StartsWith(text, StringComparison.OrdinalIgnoreCase) == true))
            return 1;
        return names.Any(n => n?.Contains(text, StringComparison.OrdinalIgnoreCase) == true) ? 0.5 : 0;
    }

    private static JObject LeagueRef(JObject team) => team?["League"] is JObject league
        ? new JObject { ["Id"] = league["Id"], ["Iid"] = league["Iid"], ["Name"] = league["Name"], ["NameAbbrev"] = league["Abbr"] }
        : null;

    /// <summary>The team's league's default season.</summary>
    private static JObject SeasonRef(Store store, JObject team) =>
        store.Where("seasons", s => team != null && Id(s["League"]) == Id(team["League"])).OrderByDescending(s => (bool?)s["IsDefault"] == true)
            .Select(s => new JObject { ["Id"] = s["Id"], ["Iid"] = s["Iid"], ["Name"] = s["Name"] }).FirstOrDefault();

    /// <summary>
    /// The event with its game reference as the consolidated events carry it: the stored game's date, number, teams and
    /// league beside its id (the events are stored with the game's id alone).
    /// </summary>
    private static JObject WithGame(Store store, JObject e)
    {
        if (store.Find("games", Id(e["Game"]) ?? "") is not { } game)
            return e;
        static JObject Team(JToken team) => team is JObject t ? new JObject { ["Id"] = t["Id"], ["Iid"] = t["Iid"], ["Name"] = t["Name"], ["NameAbbr"] = t["Abbr"] } : null;
        var copy = (JObject)e.DeepClone();
        copy["Game"] = new JObject
        {
            ["Id"] = game["Id"], ["Iid"] = game["Iid"], ["Date"] = game["Date"], ["GameNumber"] = game["GameNumber"] ?? 0,
            ["AwayTeam"] = Team(game["AwayTeam"]), ["HomeTeam"] = Team(game["HomeTeam"]),
            ["League"] = game["League"] is JObject l ? new JObject { ["Id"] = l["Id"], ["Iid"] = l["Iid"], ["Name"] = l["Name"], ["NameAbbrev"] = l["Abbr"] } : null,
        };
        return copy;
    }

    internal static IEnumerable<JObject> GameEvents(Store store, string game, string source) =>
        store.Where("baseballevents", e => Id(e["Game"]) == game && string.Equals((string)e["Datasource"], source, StringComparison.OrdinalIgnoreCase))
            .OrderBy(e => (int?)e["EventNumInGame"]);

    /// <summary>The leagues the caller may see: the user's own league and those of the games of the user's team.</summary>
    internal static HashSet<string> UserLeagues(Store store, HttpRequest request)
    {
        var caller = Caller(store, request);
        var team = Id(caller?["Team"]);
        var leagues = store.Where("games", g => team != null && (Id(g["HomeTeam"]) == team || Id(g["AwayTeam"]) == team))
            .Select(g => Id(g["League"])).ToHashSet();
        if (Id(caller?["League"]) is { } own)
            leagues.Add(own);
        return leagues;
    }

    private static string StatusName(JToken status) =>
        status?.Type == JTokenType.Integer && (int)status >= 0 && (int)status < GameStatuses.Length ? GameStatuses[(int)status] : (string)status;

    /// <summary>The values of a query key, given plain or indexed (teamIds[0], teamIds[1], ...).</summary>
    private static string[] Ids(IQueryCollection query, string key) =>
        query.Where(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase) || p.Key.StartsWith(key + "[", StringComparison.OrdinalIgnoreCase))
            .SelectMany(p => p.Value.ToArray()).Where(v => !string.IsNullOrEmpty(v)).ToArray();

    private static bool In(JToken reference, string[] ids) => ids.Length == 0 || ids.Contains(Id(reference), StringComparer.OrdinalIgnoreCase);

    internal static IEnumerable<JObject> ByIds(Store store, string collection, JToken ids)
    {
        var wanted = (ids as JArray)?.Values<string>().ToHashSet(StringComparer.OrdinalIgnoreCase) ?? new HashSet<string>();
        return store.Where(collection, d => wanted.Contains((string)d["Id"] ?? ""));
    }

    private static IResult Found(JObject document, string what) => document == null ? Wire.Fail($"The {what} was not found.") : Wire.Ok(document);
}
