// Stand-in of TelvaRia's data routes (the basketball area of the Pelberia web API, as 088's DataProvider calls it) and of
// the heat map API (088 HeatMap/Model/ServiceAPI: Newtonsoft, the ServiceResponse envelope). Leagues, teams, players and
// games are the shared collections; the basketball records are the collections "basketballteams" (what the basketball area
// adds to a shared team of its id: conference, division), "competitions", "divisions", "conferences",
// "tags" (the teams' customer tags on possessions), "possessions" (PossessionEntity documents, with their "Play" types,
// "Result", jumper "Distance" and the box score flags "Steal", "Block", "OffReb", "DefReb", "Foul"), "playcodes" (each play
// code's name and heat map node), "playlists" (what the program generates) and "courtzonestats"; the heat map's report
// rows are counted from the possessions. Reports evaluate the program's expressions (PossessionQuery) over the possessions
// and count what each group holds.
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

public static class TelvaRiaRoutes
{
    private const uint BasketballSport = 1;
    private const int AllPlays = 1;

    public static void Map(WebApplication app, Store store)
    {
        var api = app.MapGroup("/basketball/api");

        api.MapGet("/basketballleagues/all", (HttpRequest request) =>
            Wire.Paged(store.Where("leagues", l => (uint?)l["Sport"]?["Iid"] == BasketballSport), request));

        foreach (var (path, collection) in new[] { ("divisions", "divisions"), ("competitions", "competitions"), ("conferences", "conferences") })
        {
            api.MapGet($"/leagues/{{league}}/{path}", (string league, HttpRequest request) =>
                Wire.Paged(store.Where(collection, d => SameId(d["League"], league)), request));
        }

        api.MapGet("/leagues/{league}/teams", (string league, HttpRequest request) =>
            Wire.Paged(BasketballTeams(store, t => SameId(t["League"], league)), request));

        api.MapPost("/leagues/{league}/teamswithstats", async (string league, HttpRequest request) =>
        {
            var body = await Wire.Body(request) as JObject ?? new JObject();
            var games = Games(store, league, (string)body["SeasonId"], (body["CompetitionIds"] as JArray)?.Values<string>().ToList());
            var playing = store.All("possessions").Where(p => games.ContainsKey((uint)p["Game"]["Iid"]))
                .SelectMany(p => new[] { (uint)p["Offense"]["Iid"], (uint)p["Defense"]["Iid"] }).ToHashSet();
            var divisions = (body["DivisionIds"] as JArray)?.Values<string>().ToList();
            return Wire.Paged(BasketballTeams(store, t => SameId(t["League"], league) && playing.Contains((uint)t["Iid"])
                && (divisions == null || divisions.Any(d => SameId(t["Division"], d)))), request);
        });

        api.MapGet("/teams/{team}", (string team) =>
            BasketballTeams(store, t => string.Equals((string)t["Id"], team, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() is { } found
                ? Wire.Ok(found) : Wire.Fail($"No team {team}."));

        api.MapPost("/teams/bulk/get", async (HttpRequest request) =>
        {
            var ids = (await Wire.Body(request) as JArray)?.Values<string>().ToHashSet(StringComparer.OrdinalIgnoreCase) ?? new HashSet<string>();
            return Wire.Paged(BasketballTeams(store, t => ids.Contains((string)t["Id"])), request);
        });

        api.MapGet("/teams/{team}/players", (string team, HttpRequest request) =>
            Wire.Paged(store.Where("players", p => SameId(p["Team"], team)), request));

        api.MapGet("/teams/{team}/tags", (string team, HttpRequest request) =>
        {
            var refs = new Refs(store);
            return Wire.Paged(TeamTags(store, refs, team).Select(t => refs.Tag(t)), request);
        });

        api.MapGet("/teams/{team}/tags/authors", (string team, HttpRequest request) =>
        {
            var refs = new Refs(store);
            var authors = TeamTags(store, refs, team).Select(t => (uint?)t["User"]?["Iid"]).ToHashSet();
            return Wire.Paged(store.Where("users", u => authors.Contains((uint?)u["Iid"])), request);
        });

        api.MapGet("/leagues/{league}/teams/{team}/playerswithstats", (string league, string team, HttpRequest request) =>
            PlayersWithStats(store, league, null, team, request, IsTrue(request.Query["offense"])));
        api.MapGet("/leagues/{league}/competitions/{competition}/teams/{team}/playerswithstats", (string league, string competition, string team, HttpRequest request) =>
            PlayersWithStats(store, league, competition, team, request, IsTrue(request.Query["offense"])));
        api.MapGet("/leagues/{league}/teams/{team}/defensiveplayers", (string league, string team, HttpRequest request) =>
            PlayersWithStats(store, league, null, team, request, false));
        api.MapGet("/leagues/{league}/competitions/{competition}/teams/{team}/defensiveplayers", (string league, string competition, string team, HttpRequest request) =>
            PlayersWithStats(store, league, competition, team, request, false));

        api.MapPost("/reports/pbpscombined", async (HttpRequest request) =>
        {
            var body = await Wire.Body(request) as JObject ?? new JObject();
            try
            {
                var reports = new Reports(store);
                var rows = new JArray();
                foreach (var expression in body["Expressions"] as JArray ?? new JArray())
                {
                    foreach (var row in reports.Combined((string)expression["EventsExpressionString"], (string)expression["PbpsExpressionString"], (string)body["GamesPlayedExpression"]))
                    {
                        rows.Add(row);
                    }
                }
                return Wire.Json(rows);
            }
            catch (FormatException e)
            {
                return Wire.Fail(e.Message);
            }
        });

        api.MapPost("/events/byiids", async (HttpRequest request) =>
        {
            var iids = (await Wire.Body(request) as JArray)?.Values<uint>().ToHashSet() ?? new HashSet<uint>();
            var refs = new Refs(store);
            return Wire.Json(new JArray(store.Where("possessions", p => iids.Contains((uint)p["Iid"])).Select(refs.Possession)));
        });

        // A playlist of the possessions of the report row it names (by the row's grouped ids) that count in its statistic.
        async Task<IResult> GeneratePlaylist(string id, HttpRequest request)
        {
            var body = await Wire.Body(request) as JObject ?? new JObject();
            try
            {
                var possessions = new Reports(store).Playlist((string)body["Expression"], body["ReportId"] as JObject ?? new JObject(), (int?)body["Statistic"] ?? 0);
                if ((int?)body["Take"] is { } take)
                {
                    possessions = possessions.Take(take).ToList();
                }
                var playlist = new JObject
                {
                    ["Id"] = id ?? (string)body["PlaylistId"],
                    ["Expression"] = body["Expression"],
                    ["Statistic"] = body["Statistic"],
                    ["ReportId"] = body["ReportId"],
                    ["Possessions"] = new JArray(possessions.Select(p => p["Iid"])),
                };
                if (string.IsNullOrEmpty((string)playlist["Id"]) || !store.Replace("playlists", playlist))
                {
                    store.Add("playlists", playlist);
                }
                return Wire.Ok(new JObject { ["Id"] = playlist["Id"], ["Iid"] = 0 });
            }
            catch (FormatException e)
            {
                return Wire.Fail(e.Message);
            }
        }
        api.MapPut("/playlists/{id}", (string id, HttpRequest request) => GeneratePlaylist(id, request));
        api.MapPut("/playlists", (HttpRequest request) => GeneratePlaylist(null, request));

        MapHeatMap(app.MapGroup("/heatmap"), store);
    }

    // The heat map API: games, their shots and the teams' players, in its own shapes and envelope.
    private static void MapHeatMap(RouteGroupBuilder heatMap, Store store)
    {
        heatMap.MapGet("/Games/GetGames", (HttpRequest request) =>
        {
            var leagues = UInts(request.Query["leagueIDs"]);
            var competitions = UInts(request.Query["gameSubTypeIDs"]);
            var teams = UInts(request.Query["teamIDs"]);
            var season = UInts(request.Query["seasonID"]);
            DateTime? from = DateTime.TryParse(request.Query["startDate"], out var s) ? s : null;
            DateTime? to = DateTime.TryParse(request.Query["endDate"], out var e) ? e : null;
            // The heat map holds the games charted shot by shot: those with stored possessions.
            var charted = store.All("possessions").Select(p => (uint)p["Game"]["Iid"]).ToHashSet();
            var games = store.All("games").Where(g => charted.Contains((uint)g["Iid"])
                && (leagues.Count == 0 || leagues.Contains((uint)g["League"]["Iid"]))
                && (competitions.Count == 0 || competitions.Contains((uint?)g["Competition"]?["Iid"] ?? 0))
                && (teams.Count == 0 || teams.Contains((uint)g["HomeTeam"]["Iid"]) || teams.Contains((uint)g["AwayTeam"]["Iid"]))
                && (season.Count == 0 || season.Contains((uint)g["Season"]["Iid"]))
                && (from == null || (DateTime)g["Date"] >= from) && (to == null || (DateTime)g["Date"] <= to.Value.AddDays(1)));
            return HeatMapPayload(new JArray(games.Select(HeatMapGame)));
        });

        heatMap.MapGet("/Games/GetGameShotDetails", (HttpRequest request) =>
        {
            var games = UInts(request.Query["gameIds"]);
            var team = UInts(request.Query["teamId"]);
            bool? offensive = bool.TryParse(request.Query["offensive"], out var o) ? o : null;
            var codes = store.All("playcodes").ToDictionary(c => (int)c["Code"]);
            var possessions = store.All("possessions").Where(p => games.Contains((uint)p["Game"]["Iid"])
                && (team.Count == 0 || offensive != false && team.Contains((uint)p["Offense"]["Iid"]) || offensive != true && team.Contains((uint)p["Defense"]["Iid"])));
            return HeatMapPayload(new JArray(games.Select(game => new JObject
            {
                ["iGameId"] = game,
                ["Shots"] = new JArray(possessions.Where(p => (uint)p["Game"]["Iid"] == game).Where(p => p["Shot"] != null || (int?)p["Turnover"] > 0)
                    .Select(p => HeatMapShot(p, codes))),
            })));
        });

        heatMap.MapGet("/Players/GetTeamsPlayers", (HttpRequest request) =>
        {
            var teams = UInts(request.Query["teamIDs"]);
            return HeatMapPayload(new JArray(store.Where("players", p => teams.Contains((uint?)p["Team"]?["Iid"] ?? 0)).Select(HeatMapPlayer)));
        });

        heatMap.MapGet("/Players/GetPlayers", (HttpRequest request) =>
        {
            var players = UInts(request.Query["playerIDs"]);
            return HeatMapPayload(new JArray(store.Where("players", p => players.Contains((uint)p["Iid"])).Select(HeatMapPlayer)));
        });

        // The court zones' records of the league and season as stored (the program's CourtZoneStat declares no member, so no
        // figure of them is read).
        heatMap.MapGet("/CourtZoneStats", (HttpRequest request) =>
        {
            var league = UInts(request.Query["leagueID"]);
            var season = UInts(request.Query["season"]);
            return HeatMapPayload(new JArray(store.Where("courtzonestats", z =>
                (league.Count == 0 || league.Contains((uint?)z["iLeagueID"] ?? 0)) && (season.Count == 0 || season.Contains((uint?)z["iSeason"] ?? 0)))));
        });

        // The team's report rows of the league's season (and competition where given), from its stored possessions on
        // offense: the team overall and each of its shooting players.
        heatMap.MapGet("/ReportEvents", (HttpRequest request) =>
        {
            var team = UInts(request.Query["teamID"]).FirstOrDefault();
            var possessions = HeatMapPossessions(store, request).Where(p => (uint)p["Offense"]["Iid"] == team).ToList();
            var rows = new JArray { ReportEvent(possessions, possessions.Count, team, 0) };
            foreach (var player in possessions.Where(p => p["Oplayer"] != null).GroupBy(p => (uint)p["Oplayer"]["Iid"]))
            {
                rows.Add(ReportEvent(player.ToList(), possessions.Count, team, player.Key));
            }
            return HeatMapPayload(rows);
        });
    }

    // The possessions of the games of the request's league, season and competition (0 or none: all).
    private static IEnumerable<JObject> HeatMapPossessions(Store store, HttpRequest request)
    {
        var league = UInts(request.Query["leagueID"]);
        var season = UInts(request.Query["season"]);
        var competition = UInts(request.Query["gameSubTypeID"]);
        competition.Remove(0);
        var games = store.All("games").Where(g => (league.Count == 0 || league.Contains((uint)g["League"]["Iid"]))
            && (season.Count == 0 || season.Contains((uint)g["Season"]["Iid"]))
            && (competition.Count == 0 || competition.Contains((uint?)g["Competition"]?["Iid"] ?? 0)))
            .Select(g => (uint)g["Iid"]).ToHashSet();
        return store.All("possessions").Where(p => games.Contains((uint)p["Game"]["Iid"]));
    }

    // An "Overall" report row over the given possessions (of all the team's possessions, the total).
    private static JObject ReportEvent(List<JObject> possessions, int total, uint team, uint player)
    {
        int Field(JObject p, string field) => (int?)p[field] ?? 0;
        int Sum(string field) => possessions.Sum(p => Field(p, field));
        double Ratio(double part, double whole) => whole == 0 ? 0 : Math.Round(100 * part / whole, 1);
        var fga = Sum("Shot2Attempt") + Sum("Shot3Attempt");
        var fgm = Sum("Shot2Made") + Sum("Shot3Made");
        var points = 2 * Sum("Shot2Made") + 3 * Sum("Shot3Made") + Sum("Ftmade");
        var turnovers = possessions.Count(p => (int?)p["Turnover"] > 0);
        var fouled = possessions.Count(p => (bool?)p["Foulshot"] == true);
        var plusOne = possessions.Count(p => (bool?)p["Foulshot"] == true && Field(p, "Shot2Made") + Field(p, "Shot3Made") > 0);
        var scored = possessions.Count(p => 2 * Field(p, "Shot2Made") + 3 * Field(p, "Shot3Made") + Field(p, "Ftmade") > 0);
        return new JObject
        {
            ["iEventID"] = 1,
            ["iEventGroupID"] = 1,
            ["iPlayerID"] = player,
            ["iTeamID"] = team,
            ["iGames"] = possessions.Select(p => (uint)p["Game"]["Iid"]).Distinct().Count(),
            ["strTitle"] = "Overall",
            ["iPossessions"] = possessions.Count,
            ["dPercentTime"] = Ratio(possessions.Count, total),
            ["iPoints"] = points,
            ["FGA"] = fga,
            ["FGM"] = fgm,
            ["FGA3"] = Sum("Shot3Attempt"),
            ["FGM3"] = Sum("Shot3Made"),
            ["iPlusOne"] = plusOne,
            ["dPercent"] = Ratio(fgm, fga),
            ["dPPP"] = possessions.Count == 0 ? 0 : Math.Round((double)points / possessions.Count, 2),
            ["daFGP"] = Ratio(fgm + 0.5 * Sum("Shot3Made"), fga),
            ["dTOP"] = Ratio(turnovers, possessions.Count),
            ["dFTP"] = Ratio(Sum("Ftmade"), Sum("Ftattempt")),
            ["dSFP"] = Ratio(fouled, possessions.Count),
            ["dScoreP"] = Ratio(scored, possessions.Count),
            ["dPlusOneP"] = Ratio(plusOne, possessions.Count),
        };
    }

    private static IResult HeatMapPayload(JToken payload) =>
        Wire.Json(new JObject { ["Success"] = true, ["StatusCode"] = 200, ["Exception"] = null, ["Payload"] = payload });

    private static JObject HeatMapGame(JObject game) => new()
    {
        ["iGameID"] = game["Iid"],
        ["strGameName"] = game["Name"],
        ["dtGameDate"] = game["Date"],
        ["iTeamIDA"] = game["HomeTeam"]["Iid"],
        ["iTeamIDB"] = game["AwayTeam"]["Iid"],
        ["strTeamNameA"] = game["HomeTeam"]["FullName"] ?? game["HomeTeam"]["Name"],
        ["strTeamNameB"] = game["AwayTeam"]["FullName"] ?? game["AwayTeam"]["Name"],
        ["strTeamShortNameA"] = game["HomeTeam"]["Abbr"],
        ["strTeamShortNameB"] = game["AwayTeam"]["Abbr"],
        ["iLeagueID"] = game["League"]["Iid"],
        ["iSeasonTagID"] = game["Season"]["Iid"],
    };

    private static JObject HeatMapPlayer(JObject player) => new()
    {
        ["iPlayerId"] = player["Iid"],
        ["iTeamId"] = player["Team"]?["Iid"],
        ["iNumber"] = player["Number"],
        ["strFirstName"] = player["FirstName"],
        ["strLastName"] = player["LastName"],
        ["strTeamName"] = player["Team"]?["Name"],
    };

    // A possession's shot (or turnover) as the heat map lists it: its play path as text ("Offense > Transition > First
    // Middle > To Basket >") and as the heat map's play nodes (",220,").
    private static JObject HeatMapShot(JObject p, Dictionary<int, JObject> codes)
    {
        var plays = p["Plays"]?.Values<int>().Where(c => c > 0).ToList() ?? new List<int>();
        var points = 2 * ((int?)p["Shot2Attempt"] ?? 0) + 3 * ((int?)p["Shot3Attempt"] ?? 0);
        var made = ((int?)p["Shot2Made"] ?? 0) + ((int?)p["Shot3Made"] ?? 0) > 0;
        var node = plays.Count > 0 && codes.TryGetValue(plays[0], out var first) ? (uint?)first["Node"] ?? 0 : 0;
        var clock = (int?)p["Clock"] ?? 0;
        return new JObject
        {
            ["iGameID"] = p["Game"]["Iid"],
            ["iPossessionEventID"] = p["Iid"],
            ["iGameQuarterID"] = p["Period"],
            ["strGameClock"] = $"{clock / 600:00}:{clock / 10 % 60:00}",
            ["iPlayerID"] = (uint?)p["Oplayer"]?["Iid"] ?? 0,
            ["iAssistPlayerID"] = (uint?)p["Assist"]?["Iid"] ?? 0,
            ["iDefensePlayerID"] = (uint?)p["Dplayer"]?["Iid"] ?? 0,
            ["iBlockPlayerID"] = (bool?)p["Block"] == true ? (uint?)p["Dplayer"]?["Iid"] ?? 0 : 0,
            ["iRootNodeID"] = node,
            ["iShotTypeID"] = (int?)p["Shot"] ?? 0,
            ["iFGAttempt"] = points,
            ["iFGMade"] = made ? points : 0,
            ["iFTAttempt"] = (int?)p["Ftattempt"] ?? 0,
            ["iFTMade"] = (int?)p["Ftmade"] ?? 0,
            ["iPosX"] = (int?)p["ShotX"] ?? 0,
            ["iPosY"] = (int?)p["ShotY"] ?? 0,
            ["iShotMade"] = made ? 1 : 0,
            ["bShotMade"] = made,
            ["bShootingFoul"] = (bool?)p["Foulshot"] == true,
            ["bTurnover"] = (int?)p["Turnover"] > 0,
            ["bHome"] = (bool?)p["Ishome"] == true,
            ["bZone"] = (bool?)p["Zone"] == true,
            ["bDoubled"] = (bool?)p["Doubled"] == true,
            ["bHardDoubled"] = (bool?)p["Harddouble"] == true,
            ["bBallDelivered"] = (bool?)p["Balldelivered"] == true,
            ["bSideOOB"] = (bool?)p["Sob"] == true,
            ["bEndOOB"] = (bool?)p["Eob"] == true,
            ["bTimeout"] = (bool?)p["Ato"] == true,
            ["bFullCourtPress"] = (bool?)p["Press"] == true,
            ["bJumpShooter"] = (int?)p["Shot"] is 428 or 429,
            ["bToBasket"] = plays.Contains(93),
            ["bGuarded"] = plays.Contains(35),
            ["bUnguarded"] = plays.Contains(66),
            ["bBlocked"] = (bool?)p["Block"] == true,
            ["iHomeScore"] = (int?)p["HomeScore"] ?? 0,
            ["iAwayScore"] = (int?)p["AwayScore"] ?? 0,
            ["iSpread"] = ((int?)p["HomeScore"] ?? 0) - ((int?)p["AwayScore"] ?? 0),
            ["strString1"] = "Offense > " + string.Concat(plays.Select(c => (codes.TryGetValue(c, out var code) ? (string)code["Name"] : c.ToString()) + " > ")).TrimEnd() ,
            ["arrString1"] = "," + (node > 0 ? node + "," : ""),
        };
    }

    // The games of a league and season (and competitions where given), by iid.
    private static Dictionary<uint, JObject> Games(Store store, string league, string season, IReadOnlyCollection<string> competitions) =>
        store.Where("games", g => SameId(g["League"], league) && (season == null || SameId(g["Season"], season))
            && (competitions == null || competitions.Count == 0 || competitions.Any(c => SameId(g["Competition"], c))))
            .ToDictionary(g => (uint)g["Iid"]);

    // A team's players seen in its possessions of the season: on offense as the shooting player, else as the defender.
    private static IResult PlayersWithStats(Store store, string league, string competition, string team, HttpRequest request, bool offense)
    {
        var teamIid = (uint?)store.Find("teams", team)?["Iid"];
        var games = Games(store, league, request.Query["seasonid"], competition == null ? null : new[] { competition });
        var side = offense ? "Offense" : "Defense";
        var player = offense ? "Oplayer" : "Dplayer";
        var seen = store.All("possessions").Where(p => games.ContainsKey((uint)p["Game"]["Iid"]) && (uint?)p[side]?["Iid"] == teamIid)
            .Select(p => (uint?)p[player]?["Iid"]).ToHashSet();
        return Wire.Json(new JArray(store.Where("players", p => SameId(p["Team"], team) && seen.Contains((uint?)p["Iid"]))));
    }

    private static IEnumerable<JObject> TeamTags(Store store, Refs refs, string team)
    {
        var teamIid = (uint?)store.Find("teams", team)?["Iid"];
        return store.Where("tags", t => (uint?)t["Team"]?["Iid"] == teamIid || SameId(t["Team"], team));
    }

    private static bool SameId(JToken reference, string id) => id != null && string.Equals((string)reference?["Id"], id, StringComparison.OrdinalIgnoreCase);

    // The basketball area's teams: the shared teams with what the collection "basketballteams" adds to a team of its
    // id (a team of the shared data gets its conference and division there).
    private static IEnumerable<JObject> BasketballTeams(Store store, Func<JObject, bool> predicate)
    {
        var extras = store.All("basketballteams").ToList();
        return store.All("teams").Select(team =>
        {
            var extra = extras.FirstOrDefault(e => string.Equals((string)e["Id"], (string)team["Id"], StringComparison.OrdinalIgnoreCase));
            if (extra == null)
                return team;
            var merged = (JObject)team.DeepClone();
            foreach (var property in extra.Properties().Where(p => p.Name != "Id"))
                merged[property.Name] = property.Value.DeepClone();
            return merged;
        }).Where(predicate);
    }

    private static bool IsTrue(string value) => bool.TryParse(value, out var b) && b;

    private static HashSet<uint> UInts(string list) =>
        (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(v => uint.TryParse(v, out var n) ? n : (uint?)null).Where(n => n != null).Select(n => n.Value).ToHashSet();

    // The references the stored records hold by iid, written out in full as the API's shapes carry them.
    private sealed class Refs
    {
        private readonly Dictionary<uint, JObject> games;
        private readonly Dictionary<uint, JObject> teams;
        private readonly Dictionary<uint, JObject> players;
        private readonly Dictionary<uint, JObject> users;

        public Refs(Store store)
        {
            games = ByIid(store.All("games"));
            teams = ByIid(BasketballTeams(store, t => (uint?)t["Sport"]?["Iid"] == BasketballSport));
            players = ByIid(store.All("players"));
            users = ByIid(store.All("users"));
        }

        private static Dictionary<uint, JObject> ByIid(IEnumerable<JObject> documents) =>
            documents.Where(d => d["Iid"] != null).GroupBy(d => (uint)d["Iid"]).ToDictionary(g => g.Key, g => g.First());

        public JObject Game(uint iid) => games.GetValueOrDefault(iid);

        public JObject Team(uint iid) => teams.GetValueOrDefault(iid);

        public JObject GameRef(JToken game)
        {
            var found = game?["Iid"] is { } iid ? Game((uint)iid) : null;
            return found == null ? (JObject)game?.DeepClone() : new JObject
            {
                ["Id"] = found["Id"], ["Iid"] = found["Iid"], ["Date"] = found["Date"], ["League"] = found["League"], ["Season"] = found["Season"],
                ["Competition"] = found["Competition"], ["HomeTeam"] = found["HomeTeam"], ["AwayTeam"] = found["AwayTeam"],
            };
        }

        public JObject TeamRef(JToken team)
        {
            var found = team?["Iid"] is { } iid ? Team((uint)iid) : null;
            return found == null ? (JObject)team?.DeepClone() : new JObject
            {
                ["Id"] = found["Id"], ["Iid"] = found["Iid"], ["Name"] = found["Name"], ["Abbr"] = found["Abbreviation"], ["FullName"] = found["FullName"],
            };
        }

        public JObject PlayerRef(JToken player)
        {
            var found = player?["Iid"] is { } iid ? players.GetValueOrDefault((uint)iid) : null;
            return found == null ? (JObject)player?.DeepClone() : new JObject
            {
                ["Id"] = found["Id"], ["Iid"] = found["Iid"], ["Name"] = found["Name"], ["FirstName"] = found["FirstName"], ["LastName"] = found["LastName"],
            };
        }

        public JObject UserRef(JToken user)
        {
            var found = user?["Iid"] is { } iid ? users.GetValueOrDefault((uint)iid) : null;
            return found == null ? (JObject)user?.DeepClone() : new JObject
            {
                ["Id"] = found["Id"], ["Iid"] = found["Iid"], ["Username"] = found["Username"], ["First"] = found["First"], ["Last"] = found["Last"], ["Team"] = found["Team"],
            };
        }

        // A customer tag as IEventTag: its concrete type first, then its game, team and user written out.
        public JObject Tag(JObject tag)
        {
            var result = new JObject { ["$type"] = "LanvaLix.Basketball.CustomerTag, Pelberia" };
            foreach (var property in tag.Properties().Where(p => p.Name != "$type"))
            {
                result[property.Name] = property.Name switch
                {
                    "Game" => GameRef(property.Value),
                    "Team" => TeamRef(property.Value),
                    "User" => UserRef(property.Value),
                    _ => property.Value.DeepClone(),
                };
            }
            return result;
        }

        // A possession as PossessionEntity: its game, teams and players written out.
        public JObject Possession(JObject possession)
        {
            var result = (JObject)possession.DeepClone();
            result["Game"] = GameRef(possession["Game"]);
            foreach (var side in new[] { "Offense", "Defense" })
            {
                result[side] = TeamRef(possession[side]);
            }
            foreach (var player in new[] { "Oplayer", "Dplayer", "Assist", "Bplayer", "Splayer", "Rplayer" })
            {
                if (possession[player] != null)
                {
                    result[player] = PlayerRef(possession[player]);
                }
            }
            result["OffensiveLineup"] = new JArray(possession["OnOffense"]?.Select(i => PlayerRef(new JObject { ["Iid"] = i })) ?? Enumerable.Empty<JObject>());
            result["DefensiveLineup"] = new JArray(possession["OnDefense"]?.Select(i => PlayerRef(new JObject { ["Iid"] = i })) ?? Enumerable.Empty<JObject>());
            return result;
        }

        // The fields the program's expressions name, read from a possession (PossessionQuery's view of it).
        public JObject View(JObject p)
        {
            var game = p["Game"]?["Iid"] is { } g ? Game((uint)g) : null;
            var offense = p["Offense"]?["Iid"] is { } o ? Team((uint)o) : null;
            var view = new JObject
            {
                ["iid"] = p["Iid"], ["possession"] = p["Iid"],
                ["league"] = game?["League"]?["Iid"], ["season"] = game?["Season"]?["Iid"], ["competition"] = game?["Competition"]?["Iid"],
                ["game"] = game?["Iid"], ["hometeam"] = game?["HomeTeam"]?["Iid"], ["awayteam"] = game?["AwayTeam"]?["Iid"],
                ["offensiveteam"] = p["Offense"]?["Iid"], ["team"] = p["Offense"]?["Iid"], ["defensiveteam"] = p["Defense"]?["Iid"],
                ["conference"] = offense?["Conference"]?["Iid"], ["division"] = offense?["Division"]?["Iid"],
                ["ishome"] = (bool?)p["Ishome"] == true, ["period"] = p["Period"], ["clock"] = p["Clock"],
                ["spread"] = ((int?)p["HomeScore"] ?? 0) - ((int?)p["AwayScore"] ?? 0),
                ["plays"] = p["Plays"], ["roots"] = p["Roots"], ["play"] = p["Play"],
                ["shot"] = p["Shot"], ["result"] = p["Result"], ["distance"] = p["Distance"], ["jumperdistance"] = p["Distance"],
                ["offensiveplayer"] = p["Oplayer"]?["Iid"], ["player"] = p["Oplayer"]?["Iid"], ["pplayer"] = p["Oplayer"]?["Iid"],
                ["primaryplayer"] = p["Oplayer"]?["Iid"], ["defensiveplayer"] = p["Dplayer"]?["Iid"], ["rootplayer"] = (p["Bplayer"] ?? p["Oplayer"])?["Iid"],
                ["onoffense"] = p["OnOffense"], ["offensivelineup"] = p["OnOffense"], ["ondefense"] = p["OnDefense"], ["defensivelineup"] = p["OnDefense"],
                ["balldelivered"] = p["Balldelivered"], ["doubled"] = p["Doubled"], ["harddoubled"] = p["Harddouble"], ["zone"] = p["Zone"],
                ["press"] = p["Press"], ["ato"] = p["Ato"], ["eob"] = p["Eob"], ["sob"] = p["Sob"], ["ftattempt"] = p["Ftattempt"],
                ["tags"] = p["Tags"],
            };
            return view;
        }
    }

    // The possession reports: each expression's groups of possessions and their counts, as PossessionReport rows.
    private sealed class Reports
    {
        private readonly Refs refs;
        private readonly List<(JObject Possession, JObject View)> possessions;

        public Reports(Store store)
        {
            refs = new Refs(store);
            possessions = store.All("possessions").Select(p => (p, refs.View(p))).ToList();
        }

        public IEnumerable<JObject> Combined(string events, string pbps, string gamesPlayed)
        {
            if (string.IsNullOrEmpty(events) && string.IsNullOrEmpty(pbps))
            {
                return Enumerable.Empty<JObject>();
            }
            var rows = Rows(string.IsNullOrEmpty(events) ? pbps : events);
            if (!string.IsNullOrEmpty(events) && !string.IsNullOrEmpty(pbps))
            {
                // The play-by-play side carries the box score counts of the same groups.
                var boxScore = Rows(pbps).ToDictionary(r => Key(r.Id));
                foreach (var row in rows)
                {
                    if (boxScore.TryGetValue(Key(row.Id), out var other))
                    {
                        foreach (var count in BoxScoreCounts)
                        {
                            row.Report[count] = other.Report[count];
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(gamesPlayed))
            {
                // Games played by each row's team or player under the given filters.
                var played = Rows(gamesPlayed).ToList();
                foreach (var row in rows)
                {
                    var match = played.FirstOrDefault(p => (p.Id["Teamid"].Value<uint>() == 0 || p.Id["Teamid"].Value<uint>() == row.Id["Teamid"].Value<uint>())
                        && (p.Id["Playerid"].Value<uint>() == 0 || p.Id["Playerid"].Value<uint>() == row.Id["Playerid"].Value<uint>()));
                    row.Report["Gp"] = match.Report?["Gp"] ?? new JValue(0);
                }
            }
            return rows.Select(r => r.Report);
        }

        public List<JObject> Playlist(string expression, JObject reportId, int statistic)
        {
            var query = PossessionQuery.Parse(expression);
            var matched = possessions.Where(p => query.Filter(p.View)).ToList();
            var name = Statistics.GetValueOrDefault(statistic);
            return Groups(query.Groups, matched)
                .Where(g => query.Groups.All(field => Same(g.Id, reportId, field)))
                .SelectMany(g => g.Members)
                .Where(p => name == null || Counts(p.Possession)[name] > 0)
                .Select(p => p.Possession)
                .ToList();
        }

        private List<(JObject Id, JObject Report)> Rows(string expression)
        {
            var query = PossessionQuery.Parse(expression);
            var matched = possessions.Where(p => query.Filter(p.View)).ToList();
            return Groups(query.Groups, matched).Select(g => (g.Id, Report(g.Id, query.Groups, g.Members))).ToList();
        }

        // The groups of the possessions by the group fields; a possession without a value for one of them is in none.
        // Without a group clause the whole selection is one row, with zero counts where nothing matched.
        private IEnumerable<(JObject Id, List<(JObject Possession, JObject View)> Members)> Groups(IReadOnlyList<string> fields, List<(JObject Possession, JObject View)> matched)
        {
            if (fields.Count == 0)
            {
                return new[] { (Id(fields, matched, null), matched) };
            }
            return matched
                .Select(p => (p, Key: fields.Select(f => GroupValue(p.View, f)).ToList()))
                .Where(x => x.Key.All(k => k != null))
                .GroupBy(x => string.Join("|", x.Key.Select(k => k.ToString(Newtonsoft.Json.Formatting.None))))
                .Select(g => (Id(fields, g.Select(x => x.p).ToList(), g.First().Key), g.Select(x => x.p).ToList()));
        }

        private static JToken GroupValue(JObject view, string field)
        {
            var values = PossessionQuery.Values(view, field).ToList();
            if (values.Count == 0)
            {
                return null;
            }
            var value = view.GetValue(field.Split('.')[0], StringComparison.OrdinalIgnoreCase);
            if (value is JArray list && !field.Contains('.'))
            {
                return new JArray(list.Values<uint>().OrderBy(i => i));
            }
            return field.StartsWith("plays.", StringComparison.OrdinalIgnoreCase) && (int)values[0] <= 0 ? null : values[0];
        }

        // The row's PossessionReportId: its grouped values; the league, season and competition its possessions share.
        private static JObject Id(IReadOnlyList<string> fields, List<(JObject Possession, JObject View)> members, List<JToken> key)
        {
            uint Shared(string field) => members.Select(m => (uint?)m.View[field]).Distinct().ToList() is [{ } one] ? one : 0;
            var id = new JObject
            {
                ["Idd"] = 0u, ["Leagueid"] = Shared("league"), ["Seasonid"] = Shared("season"), ["Compid"] = Shared("competition"),
                ["Teamid"] = 0u, ["Gameid"] = 0u, ["Playerid"] = 0u, ["Plays0"] = -1, ["Plays1"] = -1, ["Plays2"] = -1, ["Plays3"] = -1, ["Plays4"] = -1,
                ["Period"] = null, ["Shot"] = null, ["JumperDistance"] = null, ["LineupIds"] = null,
            };
            var playsLevel = 0;
            var byPlayer = false;
            for (var i = 0; i < fields.Count; i++)
            {
                var field = fields[i].ToLowerInvariant();
                var value = key[i];
                switch (field)
                {
                    case "team": case "offensiveteam": case "defensiveteam": id["Teamid"] = value; break;
                    case "game": id["Gameid"] = value; break;
                    case "league": id["Leagueid"] = value; break;
                    case "season": id["Seasonid"] = value; break;
                    case "competition": id["Compid"] = value; break;
                    case "period": id["Period"] = value; break;
                    case "shot": id["Shot"] = value; break;
                    case "distance": case "jumperdistance": id["JumperDistance"] = value; break;
                    case "offensivelineup": case "defensivelineup": case "onoffense": case "ondefense": id["LineupIds"] = value; break;
                    case "offensiveplayer": case "defensiveplayer": case "player": case "pplayer": case "primaryplayer": case "rootplayer":
                        id["Playerid"] = value;
                        byPlayer = true;
                        break;
                    default:
                        if (field.StartsWith("plays.") && int.TryParse(field[6..], out var level) && level is >= 0 and <= 4)
                        {
                            id[$"Plays{level}"] = value;
                            playsLevel = Math.Max(playsLevel, level + 1);
                        }
                        break;
                }
            }
            // The grouping level: two per play level grouped (the report's play type level is Idd / 2), one more by player.
            id["Idd"] = (uint)(2 * playsLevel + (byPlayer ? 1 : 0));
            return id;
        }

        private JObject Report(JObject id, IReadOnlyList<string> fields, List<(JObject Possession, JObject View)> members)
        {
            var report = new JObject { ["Id"] = id };
            var game = members.Count > 0 ? refs.Game((uint)members[0].View["game"]) : null;
            if (id["Leagueid"].Value<uint>() != 0)
            {
                report["League"] = game?["League"];
            }
            if (id["Seasonid"].Value<uint>() != 0)
            {
                report["Season"] = game?["Season"];
            }
            if (id["Teamid"].Value<uint>() != 0)
            {
                report["Team"] = refs.TeamRef(new JObject { ["Iid"] = id["Teamid"] });
            }
            if (id["Gameid"].Value<uint>() != 0)
            {
                report["Game"] = refs.GameRef(new JObject { ["Iid"] = id["Gameid"] });
            }
            if (id["Playerid"].Value<uint>() != 0)
            {
                report["Player"] = refs.PlayerRef(new JObject { ["Iid"] = id["Playerid"] });
            }
            if (id["LineupIds"] is JArray lineup)
            {
                report["Lineup"] = new JArray(lineup.Select(i => refs.PlayerRef(new JObject { ["Iid"] = i })));
            }
            report["Period"] = id["Period"];
            var totals = Counts(new JObject()).ToDictionary(c => c.Key, _ => 0);
            foreach (var member in members)
            {
                foreach (var (name, count) in Counts(member.Possession))
                {
                    totals[name] = totals.GetValueOrDefault(name) + count;
                }
            }
            foreach (var (name, total) in totals)
            {
                report[name] = total;
            }
            report["Gp"] = members.Select(m => (uint?)m.View["game"]).Distinct().Count();
            return report;
        }

        private static string Key(JObject id) => id.ToString(Newtonsoft.Json.Formatting.None);

        private static bool Same(JObject id, JObject reportId, string field)
        {
            var name = field.ToLowerInvariant() switch
            {
                "team" or "offensiveteam" or "defensiveteam" => "Teamid",
                "game" => "Gameid",
                "shot" => "Shot",
                "period" => "Period",
                "distance" or "jumperdistance" => "JumperDistance",
                "offensivelineup" or "defensivelineup" or "onoffense" or "ondefense" => "LineupIds",
                "offensiveplayer" or "defensiveplayer" or "player" or "pplayer" or "primaryplayer" or "rootplayer" => "Playerid",
                var f when f.StartsWith("plays.") => "Plays" + f[6..],
                _ => null,
            };
            return name == null || JToken.DeepEquals(id[name], reportId.GetValue(name, StringComparison.OrdinalIgnoreCase));
        }

        private static readonly string[] BoxScoreCounts = { "Assist", "Steal", "Stolen", "Block", "Blocked", "Offreb", "DefReb", "TotReb", "Foul" };

        // FiltrationStatistic values and the count each names.
        private static readonly Dictionary<int, string> Statistics = new()
        {
            [2] = "PointMade", [3] = "ShotMade", [4] = "ShotAttempt", [5] = "Shot2Made", [6] = "Shot2Attempt", [7] = "Shot3Made",
            [8] = "Shot3Attempt", [9] = "FgAttempt", [10] = "FgMade", [11] = "FtTimes", [12] = "FtAttempt", [13] = "FtMade", [14] = "Ftmiss",
            [15] = "Turnover", [16] = "ShotFoul", [17] = "PlusOne", [18] = "Score", [19] = "ShotMiss", [20] = "Shot2Miss", [21] = "Shot3Miss",
            [22] = "Assist", [23] = "Steal", [24] = "Block", [25] = "TotReb", [26] = "Offreb", [27] = "DefReb", [28] = "Foul", [32] = "Stolen",
        };

        // What one possession adds to each count of a PossessionReport.
        private static Dictionary<string, int> Counts(JObject p)
        {
            int Of(string field) => (int?)p[field] ?? 0;
            int Flag(string field) => (bool?)p[field] == true ? 1 : 0;
            var s2a = Of("Shot2Attempt");
            var s2m = Of("Shot2Made");
            var s3a = Of("Shot3Attempt");
            var s3m = Of("Shot3Made");
            var fta = Of("Ftattempt");
            var ftm = Of("Ftmade");
            var points = 2 * s2m + 3 * s3m + ftm;
            return new Dictionary<string, int>
            {
                ["Possessions"] = p["Play"]?.Values<int>().Contains(AllPlays) == true ? 1 : 0,
                ["PointMade"] = points, ["Score"] = points > 0 ? 1 : 0,
                ["Shot2Attempt"] = s2a, ["Shot2Made"] = s2m, ["Shot2Miss"] = s2a - s2m,
                ["Shot3Attempt"] = s3a, ["Shot3Made"] = s3m, ["Shot3Miss"] = s3a - s3m,
                ["ShotAttempt"] = s2a + s3a, ["ShotMade"] = s2m + s3m, ["ShotMiss"] = s2a + s3a - s2m - s3m,
                ["FgAttempt"] = s2a + s3a, ["FgMade"] = s2m + s3m,
                ["FtAttempt"] = fta, ["FtMade"] = ftm, ["Ftmiss"] = fta - ftm, ["FtTimes"] = fta > 0 ? 1 : 0,
                ["Turnover"] = Of("Turnover"), ["ShotFoul"] = Flag("Foulshot"), ["PlusOne"] = Flag("Foulshot") == 1 && s2m + s3m > 0 ? 1 : 0,
                ["Assist"] = p["Assist"] != null ? 1 : 0, ["Steal"] = Flag("Steal"), ["Stolen"] = Flag("Steal"),
                ["Block"] = Flag("Block"), ["Blocked"] = Flag("Block"), ["Offreb"] = Flag("OffReb"), ["DefReb"] = Flag("DefReb"),
                ["TotReb"] = Flag("OffReb") + Flag("DefReb"), ["Foul"] = Math.Max(Flag("Foul"), Flag("Foulshot")),
            };
        }
    }
}
