// Stand-in of Baseball's report area (the baseball API's report, playlist and multi-game routes, as 020's report
// commands call them for 075's data panel reports and the multi-game charts). Each request carries the program's
// expressions (076's expression language: "field op value" terms joined by and/or, match(list, condition) and a
// closing "group a, b"), evaluated by PossessionQuery over a flat view of each stored play-by-play event
// ("baseballevents", or "baseballpracticeevents" for the practice routes): the view names the event's fields by the
// program's keywords (ExpressionKeywords), an enum field holding both its name and its number. A report answers one
// row for each expression (its index is the row's Idd) and each group the expression asks for, with what the report's
// kind counts over that group's events (an event box score counts plate appearances, its "eventtype" their result); a
// playlist or multi-game render answers the matching events themselves (a report cell's playlist those of its row that the report
// counts in its column), a pitcher or batter report the players of those events.
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

/// <summary>
/// Each event is first flattened by View into a null-free object keyed by the expression keywords,
/// with enum fields held as a [name, number] pair. Matching parses each expression with
/// PossessionQuery.Parse and yields the events its Filter accepts, tagged with the expression's
/// index and ordered by game id, then by event number. Rows splits one expression's matches into
/// groups, keyed by the query's group fields joined with "|", and builds each row from Data for the
/// report kind. The row's Id gets the expression index as Idd, -1 for the kind's AnyValues fields,
/// and the fields Identify sets from the group's first event. A playlist request rebuilds those
/// rows, keeps the ones SameRow ties to its descriptor, and returns each of their events whose own
/// Data is counted in the column the statistic number selects. A playlist name that neither ends in
/// "playlist" nor is a known report answers 404.
/// </summary>
public static class BaseballReportRoutes
{
    private static readonly string[] PitchKinds =
    {
        "None", "Unknown", "Changeup", "Curveball", "Cutter", "Eephus", "Fastball", "Forkball", "FastballFourSeam", "KnuckleCurve",
        "Knuckleball", "Screwball", "Sinker", "Slider", "Splitter", "FastballTwoSeam", "AutomaticBall", "IntentionalBall", "Pitchout",
        "Gyroball", "Riseball", "DropBall", "BackdoorCurve", "DropCurve", "OffSpeed", "Slurve", "Sweeper",
    };

    private static readonly string[] EventTypes =
    {
        "Unknown", "Pitch", "Pickoff", "Balk", "Replay", "Challenge", "Other", "InterruptionOfPlay", "AutomaticIntentionalWalk", "Action",
        "InitialPlateAppearanceMovements", "RunnerLeftEarly", "PlateAppearance", "Substitution", "BallEvent", "PlayerSub",
        "TrainingWorkoutEvent", "SubstituteGroupOfPlayers", "Testing", "Training", "Annotation", "Combined", "Out", "Play", "RunLastOut",
        "Runner", "StartAtBat", "UmpireChange",
    };

    private static readonly string[] Trajectories =
    {
        "None", "Unknown", "Bunt", "BuntFlyBall", "BuntGroundBall", "BuntLineDrive", "BuntPopup", "FlyBall", "GroundBall", "LineDrive",
        "Popup", "Flare", "BuntFlare",
    };

    private static readonly string[] FieldZones =
    {
        "Unknown", "InfieldLeft", "InfieldCenter", "InfieldRight", "OutfieldLeft", "OutfieldLeftCenter", "OutfieldCenter",
        "OutfieldRightCenter", "OutfieldRight", "FoulTerritoryInfieldLeft", "FoulTerritoryInfieldRight", "FoulTerritoryOutfieldLeft",
        "FoulTerritoryOutfieldRight", "InfieldLeftFoulLine", "InfieldRightFoulLine", "OutfieldLeftFoulLine", "OutfieldRightFoulLine",
        "HomePlate", "HomeRunLeft", "HomeRunLeftCenter", "HomeRunCenter", "HomeRunRightCenter", "HomeRunRight", "HomeRunLeftFoulLine",
        "HomeRunRightFoulLine",
    };

    private static readonly string[] HardSofts = { "None", "Hard", "Soft", "VeryHard", "Medium", "VerySoft" };

    private static readonly string[] FieldingTypes =
        { "Unknown", "Clean", "Stop", "Deflected", "KnockedDown", "PickedUp", "Bobbled", "NotFieldedCleanly", "Barehanded", "Standard" };

    // The hands by their database codes, as the left-right filter and splits ask for them.
    private static readonly string[] Hands = { "Right", "Left", "Switch" };

    private static readonly string[] Positions =
    {
        "Batter", "Pitcher", "Catcher", "FirstBase", "SecondBase", "ThirdBase", "ShortStop", "LeftField", "CenterField", "RightField",
        "DesignatedHitter", "Unknown",
    };

    private static readonly string[] PlateAppearanceResults =
    {
        "None", "Unknown", "BatterInterference", "BuntGroundedIntoDoublePlay", "BuntGroundout", "BuntLineout", "BuntPopout",
        "BuntPopupIntoDoublePlay", "CatcherInterference", "Double", "DoublePlay", "FanInterference", "FieldersChoice", "FieldersChoiceOut",
        "FieldError", "FlyBallIntoDoublePlay", "Flyout", "Forceout", "GroundedIntoDoublePlay", "GroundedIntoTriplePlay", "Groundout",
        "GroundRuleDouble", "HitByPitch", "HomeRun", "IntentionalWalk", "LinedIntoDoublePlay", "LinedIntoTriplePlay", "Lineout", "Popout",
        "PoppedIntoDoublePlay", "RunnerOut", "SacrificeBunt", "SacrificeBuntDoublePlay", "SacrificeFly", "SacrificeFlyDoublePlay", "Single",
        "Strikeout", "StrikeoutDoublePlay", "Triple", "TriplePlay", "Walk",
    };

    /// <summary>The legacy pitch type (the "pitchtype" keyword, LanvaLix.Baseball.PitchType) of a pitch result.</summary>
    private static readonly Dictionary<string, int> LegacyPitchTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Ball"] = 3, ["StrikeTaken"] = 5, ["Foul"] = 7, ["HitByPitch"] = 12, ["Bip"] = 13, ["BallInPlay"] = 13, ["StrikeSwinging"] = 21,
        ["SwingingStrike"] = 21, ["Strike"] = 19,
    };

    private static readonly HashSet<string> Hits = new(StringComparer.OrdinalIgnoreCase) { "Single", "Double", "GroundRuleDouble", "Triple", "HomeRun", "HomeRunInsideThePark" };
    private static readonly HashSet<string> Walks = new(StringComparer.OrdinalIgnoreCase) { "Walk", "IntentionalWalk" };
    private static readonly HashSet<string> NotAtBats = new(StringComparer.OrdinalIgnoreCase) { "Walk", "IntentionalWalk", "HitByPitch", "SacrificeBunt", "SacrificeFly", "CatcherInterference" };

    public static void Map(WebApplication app, Store store)
    {
        var baseball = SharedAreas.SignedIn(app.MapGroup("/baseball/api"), store);

        // The events each expression matches, of the kinds asked for, each under its expression's index.
        foreach (var route in new[] { "eventreport/multigame/render/{source}", "eventreport/render/{source}" })
            baseball.MapPost(route, async (HttpRequest request) =>
            {
                var descriptor = await Wire.Body(request) as JObject ?? new JObject();
                return Wire.Paged(Matching(store, "baseballevents", descriptor["Expressions"], descriptor["EventTypes"])
                    .Select(m => new JObject { ["Id"] = new JObject { ["Idd"] = m.Index }, ["Item"] = m.Event }), request);
            });
        baseball.MapPost("practiceeventreport/multisession/render/{source}", async (HttpRequest request) =>
        {
            var descriptor = await Wire.Body(request) as JObject ?? new JObject();
            return Wire.Paged(Matching(store, "baseballpracticeevents", descriptor["Expressions"], descriptor["EventTypes"])
                .Select(m => new JObject { ["Id"] = new JObject { ["Idd"] = m.Index }, ["Item"] = m.Event }), request);
        });

        // The pitchers (batters) of the events each expression matches: a row per expression and stored player.
        foreach (var (route, role) in new[] { ("eventpitcherreports", "pitcher"), ("eventbatterreports", "batter") })
            baseball.MapPost($"{route}/render/{{source}}", async (HttpRequest request) =>
                Wire.Paged(Matching(store, "baseballevents", await Wire.Body(request), null)
                    .Select(m => (m.Index, Player: store.Find("players", (string)Player(m.Event, role)?["Id"] ?? ""))).Where(m => m.Player != null)
                    .DistinctBy(m => (m.Index, (string)m.Player["Id"])).Select(m => new JObject { ["id"] = new JObject { ["Idd"] = m.Index }, ["Item"] = m.Player }), request));

        // The reports: one row per expression and group.
        foreach (var (route, kind) in new[]
                 {
                     ("pitchcountreport", "count"), ("pitchcountreport/fielder", "count"), ("pitchsummaryreport", "summary"),
                     ("pickoffcountreport", "pickoff"), ("plateappearancereport", "plateappearance"), ("platedisciplinereport", "platediscipline"),
                     ("eventboxscorereport", "eventboxscore"), ("userscoped/eventboxscorereport", "eventboxscore"),
                     ("pitchboxscorereport", "pitchboxscore"), ("bipreport", "bip"), ("hittingreport", "hitting"), ("pitchingreport", "pitching"),
                     ("fieldingreport", "fielding"), ("fieldingreport/fielder", "fielding"), ("fieldingreport/fielder/direction", "fielding"),
                     ("fieldingreport/fielder/extraeffort", "fielding"), ("throwingreport", "throwing"), ("baserunningreport", "baserunning"),
                     ("buntsreport", "bunts"), ("buntsreport/fielders", "bunts"),
                 })
            baseball.MapPost($"{route}/render/{{source}}", async (HttpRequest request) =>
            {
                var body = await Wire.Body(request);
                var expressions = body is JObject descriptor ? descriptor["Expressions"] : body;
                return Wire.Json(new JArray(Report(store, "baseballevents", expressions, kind)));
            });

        // The plate appearance report asked with a descriptor (its expressions and event types).
        baseball.MapPost("plateappearancereport/descriptor/{source}", async (HttpRequest request) =>
            Wire.Json(new JArray(Report(store, "baseballevents", (await Wire.Body(request))?["Expressions"], "plateappearance"))));

        // The playlists: the events the descriptor's expressions match, in game order; a report cell's playlist (a playlist of
        // Playlists) the events of the cell's row (its group, by the row's ids) that the report counts in the cell's column.
        Delegate playlists = async (HttpRequest request, string playlist) =>
        {
            if (!playlist.EndsWith("playlist", StringComparison.OrdinalIgnoreCase) && !Playlists.ContainsKey(playlist))
                return Results.NotFound();
            var descriptor = await Wire.Body(request) as JObject ?? new JObject();
            // A report row's descriptor names its expression in lower case and its pitch kind (-1 for all kinds).
            var expressions = descriptor.GetValue("Expressions", StringComparison.OrdinalIgnoreCase) ?? descriptor.GetValue("Expression", StringComparison.OrdinalIgnoreCase)
                ?? new JArray(descriptor.Properties().Where(p => p.Value.Type == JTokenType.String && !p.Name.StartsWith('$')).Select(p => p.Value));
            if (Playlists.TryGetValue(playlist, out var report))
            {
                // The statistic comes as its number in the report's column enum.
                var statistic = descriptor.GetValue("statistic", StringComparison.OrdinalIgnoreCase);
                var column = statistic?.Type == JTokenType.Integer ? report.Columns.ElementAtOrDefault((int)statistic) : (string)statistic;
                return Wire.Paged(Rows(store, "baseballevents", expressions, report.Kind).Where(r => SameRow((JObject)r.Row["Id"], descriptor))
                    .SelectMany(r => r.Events).Where(e => Counted(Data(new List<JObject> { e }, report.Kind), column ?? ""))
                    .OrderBy(e => (string)e["Game"]?["Id"]).ThenBy(e => (int?)e["EventNumInGame"]).Distinct(), request);
            }
            var kind = (int?)descriptor.GetValue("Kind", StringComparison.OrdinalIgnoreCase) ?? -1;
            return Wire.Paged(Matching(store, "baseballevents", expressions, null).Select(m => m.Event)
                .Where(e => kind < 0 || Enum(PitchKinds, e["Pitch"]?["PitchKind"]) == kind).Distinct(), request);
        };
        // A fielder's report cells (fielder, direction, extra effort) ask for theirs under the fielder paths.
        foreach (var route in new[] { "{playlist}/render/{source}", "{playlist}/fielder/render/{source}", "{playlist}/fielder/direction/render/{source}", "{playlist}/fielder/extraeffort/render/{source}" })
            baseball.MapPost(route, playlists);
    }

    private static string[] Cross(string[] rows, params string[] columns) => rows.SelectMany(r => columns.Select(c => r + c)).ToArray();

    private static readonly string[] Counts = Cross(new[] { "Zero", "One", "Two", "Three" }, "Zero", "One", "Two");
    private static readonly string[] ByTrajectoryRows = { "Overall", "GroundBall", "LineDrive", "FlyBall", "Flare", "PopUp", "Bunt", "Other" };

    /// <summary>
    /// The report cells' playlists: each playlist's report kind and its statistic enum's members in order, each named as the
    /// report's row names the count (a grid's count as the grid and column names joined, e.g. SwingAndMissFastballs). A
    /// statistic's Ahead is the report's Behind and back: the program shows the report's Behind as the pitcher ahead (for a player's
    /// filter) and asks for that cell's plays as Ahead.
    /// </summary>
    private static readonly Dictionary<string, (string Kind, string[] Columns)> Playlists = new(StringComparer.OrdinalIgnoreCase)
    {
        ["pitchboxscoreplaylist"] = ("pitchboxscore", new[] { "None", "Ball", "Strike", "Swing", "Miss", "Chase", "Total" }),
        ["eventboxscoreplaylist"] = ("eventboxscore", new[] { "None", "Total" }),
        ["pitchcountplaylist"] = ("count", new[] { "None", "Total", "Behind", "Ahead", "Even", "TwoStrikes" }.Concat(Counts).ToArray()),
        ["pitchsummaryplaylist"] = ("summary", new[] { "None" }.Concat(Cross(new[] { "Overall", "Ball", "Strike", "Swing", "Miss", "Chase", "Bip" },
            new[] { "Total", "Behind", "Ahead", "Even", "TwoStrikes", "TwoStrikesExclThreeTwo" }.Concat(Counts).Append("HittersCount").Append("FirstPitchStrikes").ToArray())).ToArray()),
        ["pickoffcountplaylist"] = ("pickoff", new[] { "None", "Total", "ZeroOut", "OneOut", "TwoOut", "Errors" }.Concat(Counts)
            .Concat(new[] { "PitcherAhead", "HitterAhead", "HittersCount", "Even", "TwoStrikes", "TwoStrikesExcludingThreeTwo" }).ToArray()),
        ["platedisciplineplaylist"] = ("platediscipline", new[] { "None", "Pitches", "NoSwing", "Ball", "Strike", "Swing", "SwingAndMiss", "Foul", "Bip" }),
        ["bipplaylist"] = ("bip", new[]
        {
            "None", "Pitches", "Bip", "GroundBall", "LineDrive", "FlyBall", "Flare", "PopUp", "Bunt", "BipSafe", "H", "Single", "Double", "Triple", "Hr",
            "Roe", "FcSafe", "BipSafeOther", "BipOut", "Out", "FcOut", "Sac", "Sf", "DoublePlay", "BipOutOther",
        }),
        ["hittingplaylist"] = ("hitting", new[] { "None" }.Concat(Cross(ByTrajectoryRows, "AllBIP", "HardHit", "MediumHit", "SoftHit", "VerySoftHit", "OtherHit")).ToArray()),
        ["pitchingplaylist"] = ("pitching", new[] { "None" }.Concat(Cross(new[] { "Overall", "Ball", "Strike", "Swing", "SwingAndMiss", "Foul", "Bip" }
            .Concat(ByTrajectoryRows.Skip(1)).ToArray(), "AllPitches", "Fastballs", "BreakingBalls", "OffSpeed", "Other")).ToArray()),
        ["fieldingplaylist"] = ("fielding", new[] { "None" }.Concat(Cross(new[] { "Overall", "FlyBall", "LineDrive", "PopUp", "GroundBall", "Flare", "Bunt", "Other" },
            "AllFieldingTouches", "BipOut", "AllOut", "FCOut", "Sacrifice", "DoubleOrTriplePlay", "OtherOut", "BipSafe", "Hits", "FCSafe", "FieldingErrors", "OtherSafe")).ToArray()),
        ["throwingplaylist"] = ("throwing", new[] { "None" }.Concat(Cross(new[] { "Overall", "BipSafe", "BipOut", "BipThrowingError" },
            "AllThrows", "ToFirstBase", "ToSecondBase", "ToThirdBase", "ToHome", "ToCutoff")).ToArray()),
        ["baserunningplaylist"] = ("baserunning", Cross(new[] { "Overall", "Behind", "Ahead", "Even", "FirstPitchStrikes", "HittersCount", "TwoStrikes", "TwoStrikesExclThreeTwo" }
            .Concat(Counts).ToArray(), "SbAttempts", "Sb", "Cs", "Rg", "Di")),
        ["buntsplaylist"] = ("bunts", new[] { "None" }.Concat(Cross(new[] { "Overall" }, "ShowingBunt", "Offer", "Result", "Bip"))
            .Concat(Cross(new[] { "SacrificeBuntAttemptAll", "SacrificeBuntAttemptNormal", "SacrificeBuntAttemptSafety", "SacrificeBuntAttemptSuicide" }, "ShowingBunt", "Attempt", "Bip", "Success", "Other"))
            .Concat(Cross(new[] { "HitBuntAttemptAll", "HitBuntAttemptStandard", "HitBuntAttemptDrag", "HitBuntAttemptPush" }, "ShowingBunt", "Attempt", "Bip", "Hit", "Other")).ToArray()),
        ["plateappearanceplaylistreport"] = ("plateappearance", new[]
        {
            "TP", "PA", "BF", "BIP", "NonBIP", "BIPSafe", "H", "Single", "Double", "Triple", "HR", "ROE", "FcSafe", "BipSafeOther", "BIPOut", "Out", "FcOut",
            "Sac", "SF", "BipOutOther", "NonBIPSafe", "BB", "HBP", "NonBipSafeOther", "NonBIPOut", "SO", "NonBipOutOther", "Swing", "SwingAndMiss", "Chase",
            "Miss", "Contact", "Fouls", "FlyOuts", "GroundOut", "LineOut", "PopOut", "AB", "R", "RBI", "IBB", "SH", "G", "AVG", "OBP", "SLG", "OPS",
        }),
    };

    /// <summary>A report row of the descriptor's: each id the row names (but its expression's index) as the descriptor gives it.</summary>
    private static bool SameRow(JObject id, JObject descriptor) =>
        id.Properties().Where(p => p.Name != "Idd" && p.Value.Type != JTokenType.Null)
            .All(p => JToken.DeepEquals(p.Value, descriptor.GetValue(p.Name, StringComparison.OrdinalIgnoreCase)));

    /// <summary>Whether a report's counts (here an event's own) count anything in the column: its count, or its grid's.</summary>
    private static bool Counted(JObject data, string column)
    {
        var value = data[column] ?? data.Properties().Where(p => p.Value is JObject && column.StartsWith(p.Name))
            .Select(p => p.Value[column[p.Name.Length..]]).FirstOrDefault(v => v != null);
        if (value is JObject grid)
            value = grid["Count"];
        return value?.Type is JTokenType.Integer or JTokenType.Float && (double)value > 0;
    }

    /// <summary>The events of a collection that each expression matches, with the expression's index.</summary>
    internal static IEnumerable<(int Index, JObject Event)> Matching(Store store, string collection, JToken expressions, JToken eventTypes)
    {
        var kinds = (eventTypes as JArray)?.Select(t => Enum(EventTypes, t)).ToHashSet();
        var events = store.All(collection).Where(e => kinds == null || kinds.Count == 0 || kinds.Contains(Enum(EventTypes, e["EventType"])))
            .Select(e => (Event: e, View: View(store, e))).ToList();
        var texts = Texts(expressions);
        for (var i = 0; i < texts.Count; i++)
        {
            var query = PossessionQuery.Parse(texts[i]);
            foreach (var e in events.Where(e => query.Filter(e.View)).OrderBy(e => (string)e.Event["Game"]?["Id"]).ThenBy(e => (int?)e.Event["EventNumInGame"]))
                yield return (i, e.Event);
        }
    }

    /// <summary>A report's rows: for each expression and each group of its matching events, the group's ids and counts.</summary>
    internal static IEnumerable<JObject> Report(Store store, string collection, JToken expressions, string kind) =>
        Rows(store, collection, expressions, kind).Select(r => r.Row);

    /// <summary>A report's rows, each with the events of its group.</summary>
    private static IEnumerable<(JObject Row, List<JObject> Events)> Rows(Store store, string collection, JToken expressions, string kind)
    {
        var events = store.All(collection).Select(e => (Event: e, View: View(store, e))).ToList();
        if (kind == "eventboxscore")
        {
            // An event box score counts plate appearances: its "eventtype" is the plate appearance's result, beside the
            // event's own type, which the program's event type filter asks for (eventtype eq 1: Pitch) in the same expression.
            events = events.Where(e => e.View["atbattype"] != null).ToList();
            events.ForEach(e => e.View["eventtype"] = new JArray(((JArray)e.View["atbattype"]).Concat((JArray)e.View["eventtype"] ?? new JArray())));
        }
        var texts = Texts(expressions);
        for (var i = 0; i < texts.Count; i++)
        {
            var query = PossessionQuery.Parse(texts[i]);
            var matching = events.Where(e => query.Filter(e.View)).ToList();
            var groups = matching.GroupBy(e => string.Join("|", query.Groups.Select(g => Key(e.View, g))));
            foreach (var group in groups)
            {
                var first = group.First();
                var groupEvents = group.Select(e => e.Event).ToList();
                var row = Data(groupEvents, kind);
                var id = new JObject { ["Idd"] = i };
                foreach (var any in AnyValues.GetValueOrDefault(kind, Array.Empty<string>()))
                    id[any] = -1;
                foreach (var field in query.Groups)
                    Identify(row, id, first.Event, first.View, field);
                row["Id"] = id;
                yield return (row, groupEvents);
            }
        }
    }

    private static List<string> Texts(JToken expressions) =>
        expressions switch
        {
            JArray list => list.Select(t => (string)t ?? "").ToList(),
            JValue value when value.Type == JTokenType.String => new List<string> { (string)value },
            _ => new List<string>(),
        };

    private static string Key(JObject view, string field) => string.Join(",", PossessionQuery.Values(view, field).Select(v => v.ToString()));

    /// <summary>Names a group in the row: its number in the id and its reference beside it.</summary>
    private static void Identify(JObject row, JObject id, JObject e, JObject view, string field)
    {
        switch (field.ToLowerInvariant())
        {
            case "pitchkind":
                id["Kind"] = Enum(PitchKinds, e["Pitch"]?["PitchKind"]);
                row["Kind"] = Enum(PitchKinds, e["Pitch"]?["PitchKind"]);
                break;
            case "pitchtype":
                id["Type"] = LegacyPitchTypes.GetValueOrDefault((string)e["Pitch"]?["PitchResult"] ?? "");
                break;
            case "batter":
            case "pitcher":
            case "catcher":
                var player = Player(e, field.ToLowerInvariant());
                id["Playerid"] = player?["Iid"];
                row["Player"] = player;
                break;
            case "game":
                id["Gameid"] = e["Game"]?["Iid"];
                row["Game"] = e["Game"];
                break;
            case "trajectory":
            case "hardsoft":
            case "fieldingtype":
            case "fieldingthrowtoposition":
                id[field.ToLowerInvariant() switch { "trajectory" => "Trajectory", "hardsoft" => "HardSoft", "fieldingtype" => "FieldingType", _ => "ThrowToPosition" }] =
                    PossessionQuery.Values(view, field).Select(v => (int?)(v.Type == JTokenType.Integer ? v : null)).FirstOrDefault(v => v != null) ?? 0;
                break;
            case "eventtype":
                id["Type"] = PossessionQuery.Values(view, field).Select(v => (int?)(v.Type == JTokenType.Integer ? v : null)).FirstOrDefault(v => v != null) ?? 0;
                break;
            case "offensiveteam":
            case "defensiveteam":
                var team = e[field.ToLowerInvariant() == "offensiveteam" ? "OffenseTeam" : "DefenseTeam"];
                id["Teamid"] = team?["Iid"];
                row["Team"] = team;
                break;
        }
    }

    /// <summary>What a report of the kind counts over a group's events.</summary>
    private static JObject Data(List<JObject> events, string kind)
    {
        var pitches = events.Where(e => e["Pitch"] is JObject).ToList();
        switch (kind)
        {
            case "count":
                return CountGrid(pitches);
            case "pickoff":
                var pickoffs = events.Where(e => e["PickoffAttempt"] is JObject).ToList();
                var grid = CountGrid(pickoffs);
                grid["ZeroOut"] = pickoffs.Count(e => (int?)e["PrevOuts"] == 0);
                grid["OneOut"] = pickoffs.Count(e => (int?)e["PrevOuts"] == 1);
                grid["TwoOut"] = pickoffs.Count(e => (int?)e["PrevOuts"] == 2);
                grid["HitterAhead"] = grid["Ahead"];
                grid["PitcherAhead"] = grid["Behind"];
                grid["TwoStrikesExcludingThreeTwo"] = (int)grid["TwoStrikes"] - (int)grid["ThreeTwo"];
                return grid;
            case "summary":
                bool Result(JObject e, params string[] results) => results.Contains((string)e["Pitch"]?["PitchResult"], StringComparer.OrdinalIgnoreCase);
                var swings = pitches.Where(e => Result(e, "StrikeSwinging", "SwingingStrike", "Foul", "Bip", "BallInPlay")).ToList();
                return new JObject
                {
                    ["Overall"] = CountGrid(pitches),
                    ["Ball"] = CountGrid(pitches.Where(e => Result(e, "Ball", "HitByPitch"))),
                    ["Strike"] = CountGrid(pitches.Where(e => !Result(e, "Ball", "HitByPitch"))),
                    ["Swing"] = CountGrid(swings),
                    ["Miss"] = CountGrid(pitches.Where(e => Result(e, "StrikeSwinging", "SwingingStrike"))),
                    ["Chase"] = CountGrid(swings.Where(OutOfZone)),
                    ["Bip"] = CountGrid(pitches.Where(e => Result(e, "Bip", "BallInPlay"))),
                };
            case "platediscipline":
                bool Took(JObject e, params string[] results) => results.Contains((string)e["Pitch"]?["PitchResult"], StringComparer.OrdinalIgnoreCase);
                JObject Counted(IEnumerable<JObject> some) => new JObject { ["Count"] = some.Count() };
                return new JObject
                {
                    ["TotalPitches"] = pitches.Count, ["Pitches"] = Counted(pitches), ["NoSwing"] = Counted(pitches.Where(e => !Took(e, Swings))),
                    ["Ball"] = Counted(pitches.Where(e => Took(e, "Ball", "HitByPitch"))), ["Strike"] = Counted(pitches.Where(e => Took(e, "StrikeTaken", "Strike"))),
                    ["Swing"] = Counted(pitches.Where(e => Took(e, Swings))), ["SwingAndMiss"] = Counted(pitches.Where(e => Took(e, "StrikeSwinging", "SwingingStrike"))),
                    ["Foul"] = Counted(pitches.Where(e => Took(e, "Foul"))), ["Bip"] = Counted(pitches.Where(e => Took(e, "Bip", "BallInPlay"))),
                    ["AverageSpeed"] = pitches.Select(e => (double?)e["Pitch"]?["PitchSpeedMph"]).Where(v => v != null).DefaultIfEmpty().Average(),
                };
            case "eventboxscore":
                return new JObject { ["Total"] = events.Count };
            case "pitchboxscore":
                bool Is(JObject e, params string[] results) => results.Contains((string)e["Pitch"]?["PitchResult"], StringComparer.OrdinalIgnoreCase);
                var swung = pitches.Where(e => Is(e, Swings)).ToList();
                return new JObject
                {
                    ["Total"] = pitches.Count, ["Ball"] = pitches.Count(e => Is(e, "Ball", "HitByPitch")), ["Strike"] = pitches.Count(e => !Is(e, "Ball", "HitByPitch")),
                    ["Swing"] = swung.Count, ["Miss"] = swung.Count(e => Is(e, "StrikeSwinging", "SwingingStrike")), ["Chase"] = swung.Count(OutOfZone),
                    ["AverageSpeed"] = pitches.Select(e => (double?)e["Pitch"]?["PitchSpeedMph"]).Where(v => v != null).DefaultIfEmpty().Average(),
                };
            case "bip":
                return BallsInPlay(pitches);
            case "hitting":
                return ByTrajectory(events.Where(e => e["Contact"] is JObject).ToList(), HittingGrid);
            case "pitching":
                return Pitching(pitches);
            case "fielding":
                return ByTrajectory(events.Where(e => e["Touches"] is JArray { Count: > 0 }).ToList(), FieldingGrid);
            case "throwing":
                var thrown = events.Where(e => e["Contact"] is JObject).ToList();
                return new JObject
                {
                    ["Overall"] = ThrowingGrid(thrown),
                    ["BipSafe"] = ThrowingGrid(thrown.Where(e => Safe(e))),
                    ["BipOut"] = ThrowingGrid(thrown.Where(e => !Safe(e))),
                    ["BipThrowingError"] = ThrowingGrid(thrown.Where(e => Result(e, "ErrorThrow"))),
                };
            case "baserunning":
                return BaseRunning(events);
            case "bunts":
                return Bunts(events);
            default:
                return PlateAppearances(events);
        }
    }

    /// <summary>The id fields a report reads as "any" (-1) where the expression does not group by them.</summary>
    private static readonly Dictionary<string, string[]> AnyValues = new()
    {
        ["eventboxscore"] = new[] { "Trajectory", "Type" },
        ["pitchboxscore"] = new[] { "Kind" },
        ["bip"] = new[] { "Kind" },
        ["platediscipline"] = new[] { "Kind" },
        ["summary"] = new[] { "Kind" },
        ["fielding"] = new[] { "HardSoft", "FieldingType", "FieldingExtraEffort", "FieldingDirections" },
        ["baserunning"] = new[] { "BaseType", "StealType", "RunnerHold", "TagAttempt" },
    };

    private static readonly string[] Swings = { "StrikeSwinging", "SwingingStrike", "Foul", "Bip", "BallInPlay" };
    private static readonly HashSet<string> Fastballs = new(StringComparer.OrdinalIgnoreCase) { "Fastball", "FastballFourSeam", "FastballTwoSeam" };
    private static readonly HashSet<string> BreakingBalls = new(StringComparer.OrdinalIgnoreCase)
        { "Curveball", "Slider", "Cutter", "KnuckleCurve", "Slurve", "Sweeper", "BackdoorCurve", "DropCurve", "Screwball", "Gyroball", "Sinker" };
    private static readonly HashSet<string> OffSpeed = new(StringComparer.OrdinalIgnoreCase) { "Changeup", "Splitter", "Forkball", "OffSpeed", "Eephus", "Knuckleball" };
    private static readonly HashSet<string> SafeOnBall = new(StringComparer.OrdinalIgnoreCase) { "FieldError", "ErrorThrow", "FieldersChoice", "FieldersChoiceSafe" };
    private static readonly string[] Trajectory = { "GroundBall", "LineDrive", "FlyBall", "Flare", "Popup" };

    private static bool Result(JObject e, params string[] results) => results.Contains((string)e["PlateAppearanceResult"], StringComparer.OrdinalIgnoreCase);

    /// <summary>A ball in play on which the batter reached base.</summary>
    private static bool Safe(JObject e) => Hits.Contains((string)e["PlateAppearanceResult"] ?? "") || SafeOnBall.Contains((string)e["PlateAppearanceResult"] ?? "");

    private static string ContactType(JObject e) => (string)e["Contact"]?["ContactType"] ?? "";

    /// <summary>A report's grids by the ball in play's trajectory (bunts together, the rest as Other).</summary>
    private static JObject ByTrajectory(List<JObject> events, Func<IEnumerable<JObject>, JObject> grid)
    {
        var result = new JObject
        {
            ["Overall"] = grid(events),
            ["Bunt"] = grid(events.Where(e => ContactType(e).StartsWith("Bunt", StringComparison.OrdinalIgnoreCase))),
            ["Other"] = grid(events.Where(e => !ContactType(e).StartsWith("Bunt", StringComparison.OrdinalIgnoreCase) && !Trajectory.Contains(ContactType(e)))),
        };
        foreach (var trajectory in Trajectory)
            result[trajectory == "Popup" ? "PopUp" : trajectory] = grid(events.Where(e => ContactType(e) == trajectory));
        return result;
    }

    /// <summary>The balls in play of a group by how hard they were hit.</summary>
    private static JObject HittingGrid(IEnumerable<JObject> events)
    {
        var list = events.ToList();
        int Impact(params string[] impacts) => list.Count(e => impacts.Contains((string)e["Contact"]?["ContactImpact"], StringComparer.OrdinalIgnoreCase));
        return new JObject
        {
            ["AllBIP"] = list.Count, ["HardHit"] = Impact("Hard", "VeryHard"), ["MediumHit"] = Impact("Medium"), ["SoftHit"] = Impact("Soft"),
            ["VerySoftHit"] = Impact("VerySoft"), ["OtherHit"] = list.Count - Impact("Hard", "VeryHard", "Medium", "Soft", "VerySoft"),
        };
    }

    /// <summary>The fielders' touches of a group's balls in play, by how the play ended.</summary>
    private static JObject FieldingGrid(IEnumerable<JObject> events)
    {
        var list = events.ToList();
        var outs = list.Where(e => !Safe(e)).ToList();
        var safe = list.Where(Safe).ToList();
        var doublePlays = outs.Count(e => ((string)e["PlateAppearanceResult"] ?? "").Contains("Play", StringComparison.OrdinalIgnoreCase));
        var sacrifices = outs.Count(e => Result(e, "SacrificeBunt", "SacrificeFly"));
        var fcOuts = outs.Count(e => Result(e, "FieldersChoiceOut"));
        var hits = safe.Count(e => Hits.Contains((string)e["PlateAppearanceResult"]));
        var fcSafe = safe.Count(e => Result(e, "FieldersChoice", "FieldersChoiceSafe"));
        var errors = safe.Count(e => Result(e, "FieldError", "ErrorThrow"));
        return new JObject
        {
            ["AllFieldingTouches"] = list.Sum(e => ((JArray)e["Touches"]).Count), ["BipOut"] = outs.Count, ["AllOut"] = outs.Count - fcOuts - sacrifices - doublePlays,
            ["FCOut"] = fcOuts, ["Sacrifice"] = sacrifices, ["DoubleOrTriplePlay"] = doublePlays, ["OtherOut"] = 0,
            ["BipSafe"] = safe.Count, ["Hits"] = hits, ["FCSafe"] = fcSafe, ["FieldingErrors"] = errors, ["OtherSafe"] = safe.Count - hits - fcSafe - errors,
        };
    }

    /// <summary>The throws the fielders made on a group's balls in play, by the base thrown to.</summary>
    private static JObject ThrowingGrid(IEnumerable<JObject> events)
    {
        var throws = events.SelectMany(e => (e["Touches"] as JArray ?? new JArray()).OfType<JObject>()).Select(t => t["Thrown"]).OfType<JObject>()
            .Select(t => (string)t["ThrowToBase"] ?? "").ToList();
        int To(params string[] bases) => throws.Count(b => bases.Contains(b, StringComparer.OrdinalIgnoreCase));
        return new JObject
        {
            ["AllThrows"] = throws.Count, ["ToFirstBase"] = To("FirstBase"), ["ToSecondBase"] = To("SecondBase"), ["ToThirdBase"] = To("ThirdBase"),
            ["ToHome"] = To("HomePlate", "Home"), ["ToCutoff"] = throws.Count - To("FirstBase", "SecondBase", "ThirdBase", "HomePlate", "Home"),
        };
    }

    /// <summary>A group's pitches by their result and the trajectory of the ball in play, each by the kind of pitch.</summary>
    private static JObject Pitching(List<JObject> pitches)
    {
        JObject Grid(IEnumerable<JObject> some)
        {
            var kinds = some.Select(e => (string)e["Pitch"]?["PitchKind"] ?? "").ToList();
            var fastballs = kinds.Count(Fastballs.Contains);
            var breaking = kinds.Count(BreakingBalls.Contains);
            var offSpeed = kinds.Count(OffSpeed.Contains);
            return new JObject
            {
                ["AllPitches"] = kinds.Count, ["Fastballs"] = fastballs, ["BreakingBalls"] = breaking, ["OffSpeed"] = offSpeed,
                ["Other"] = kinds.Count - fastballs - breaking - offSpeed,
            };
        }
        bool Is(JObject e, params string[] results) => results.Contains((string)e["Pitch"]?["PitchResult"], StringComparer.OrdinalIgnoreCase);
        var result = ByTrajectory(pitches.Where(e => e["Contact"] is JObject).ToList(), Grid);
        result["Overall"] = Grid(pitches);
        result["Ball"] = Grid(pitches.Where(e => Is(e, "Ball", "HitByPitch")));
        // The taken strikes (the report's Take strike), beside the swings and balls.
        result["Strike"] = Grid(pitches.Where(e => Is(e, "StrikeTaken", "Strike")));
        result["Swing"] = Grid(pitches.Where(e => Is(e, Swings)));
        result["SwingAndMiss"] = Grid(pitches.Where(e => Is(e, "StrikeSwinging", "SwingingStrike")));
        result["Foul"] = Grid(pitches.Where(e => Is(e, "Foul")));
        result["Bip"] = Grid(pitches.Where(e => Is(e, "Bip", "BallInPlay")));
        return result;
    }

    /// <summary>A group's pitches and balls in play by outcome, each with the batting average, BABIP and slugging of its plate appearances.</summary>
    private static JObject BallsInPlay(List<JObject> pitches)
    {
        JObject Count(IEnumerable<JObject> some)
        {
            var list = some.ToList();
            var ends = list.Where(e => !string.IsNullOrEmpty((string)e["PlateAppearanceResult"])).ToList();
            int Of(params string[] results) => ends.Count(e => results.Contains((string)e["PlateAppearanceResult"], StringComparer.OrdinalIgnoreCase));
            var ab = ends.Count(e => !NotAtBats.Contains((string)e["PlateAppearanceResult"]));
            var hits = ends.Count(e => Hits.Contains((string)e["PlateAppearanceResult"]));
            var homeRuns = Of("HomeRun", "HomeRunInsideThePark");
            var bases = Of("Single") + 2 * Of("Double", "GroundRuleDouble") + 3 * Of("Triple") + 4 * homeRuns;
            double Ratio(double a, double b) => b <= 0 ? 0 : Math.Round(a / b, 3);
            return new JObject
            {
                ["Count"] = list.Count, ["Avg"] = Ratio(hits, ab), ["BaBip"] = Ratio(hits - homeRuns, ab - Of("Strikeout") - homeRuns + Of("SacrificeFly")),
                ["Slg"] = Ratio(bases, ab),
            };
        }
        var bip = pitches.Where(e => e["Contact"] is JObject).ToList();
        var safe = bip.Where(Safe).ToList();
        var outs = bip.Where(e => !Safe(e)).ToList();
        return new JObject
        {
            ["TotalPitches"] = pitches.Count, ["Pitches"] = Count(pitches), ["Bip"] = Count(bip),
            ["AverageSpeed"] = pitches.Select(e => (double?)e["Pitch"]?["PitchSpeedMph"]).Where(v => v != null).DefaultIfEmpty().Average(),
            ["GroundBall"] = Count(bip.Where(e => ContactType(e) == "GroundBall")), ["LineDrive"] = Count(bip.Where(e => ContactType(e) == "LineDrive")),
            ["FlyBall"] = Count(bip.Where(e => ContactType(e) == "FlyBall")), ["Flare"] = Count(bip.Where(e => ContactType(e) == "Flare")),
            ["PopUp"] = Count(bip.Where(e => ContactType(e) == "Popup")), ["Bunt"] = Count(bip.Where(e => ContactType(e).StartsWith("Bunt"))),
            ["BipSafe"] = Count(safe), ["H"] = Count(safe.Where(e => Hits.Contains((string)e["PlateAppearanceResult"]))),
            ["Single"] = Count(safe.Where(e => Result(e, "Single"))), ["Double"] = Count(safe.Where(e => Result(e, "Double", "GroundRuleDouble"))),
            ["Triple"] = Count(safe.Where(e => Result(e, "Triple"))), ["Hr"] = Count(safe.Where(e => Result(e, "HomeRun", "HomeRunInsideThePark"))),
            ["Roe"] = Count(safe.Where(e => Result(e, "FieldError", "ErrorThrow"))), ["FcSafe"] = Count(safe.Where(e => Result(e, "FieldersChoice", "FieldersChoiceSafe"))),
            ["BipSafeOther"] = Count(Array.Empty<JObject>()), ["BipOut"] = Count(outs),
            ["Out"] = Count(outs.Where(e => Result(e, "Flyout", "Groundout", "Lineout", "Popout", "Forceout"))),
            ["FcOut"] = Count(outs.Where(e => Result(e, "FieldersChoiceOut"))), ["Sac"] = Count(outs.Where(e => Result(e, "SacrificeBunt"))),
            ["Sf"] = Count(outs.Where(e => Result(e, "SacrificeFly"))),
            ["DoublePlay"] = Count(outs.Where(e => ((string)e["PlateAppearanceResult"] ?? "").Contains("Play", StringComparison.OrdinalIgnoreCase))),
            ["BipOutOther"] = Count(Array.Empty<JObject>()),
        };
    }

    /// <summary>The stolen bases and their attempts of a group's events, by the count they came in.</summary>
    private static JObject BaseRunning(List<JObject> events)
    {
        JObject Grid(IEnumerable<JObject> some)
        {
            var steals = some.SelectMany(e => e["Runners"]?["Steals"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            var stolen = steals.Count(s => (bool?)s["Safe"] == true);
            return new JObject { ["SbAttempts"] = steals.Count, ["Sb"] = stolen, ["Cs"] = steals.Count - stolen, ["Rg"] = 0, ["Di"] = 0 };
        }
        int Balls(JObject e) => (int?)e["Count"]?["Balls"] ?? 0;
        int Strikes(JObject e) => (int?)e["Count"]?["Strikes"] ?? 0;
        var names = new[] { "Zero", "One", "Two", "Three" };
        var result = new JObject
        {
            ["Overall"] = Grid(events), ["Ahead"] = Grid(events.Where(e => Balls(e) > Strikes(e))), ["Behind"] = Grid(events.Where(e => Strikes(e) > Balls(e))),
            ["Even"] = Grid(events.Where(e => Balls(e) == Strikes(e))), ["FirstPitchStrikes"] = Grid(events.Where(e => Balls(e) == 0 && Strikes(e) == 0)),
            ["HittersCount"] = Grid(events.Where(e => Balls(e) > Strikes(e))), ["TwoStrikes"] = Grid(events.Where(e => Strikes(e) == 2)),
            ["TwoStrikesExclThreeTwo"] = Grid(events.Where(e => Strikes(e) == 2 && Balls(e) != 3)),
        };
        for (var b = 0; b <= 3; b++)
            for (var s = 0; s <= 2; s++)
                result[names[b] + names[s]] = Grid(events.Where(e => Balls(e) == b && Strikes(e) == s));
        return result;
    }

    /// <summary>The bunts of a group's plate appearances: shown, offered, put in play and how they ended.</summary>
    private static JObject Bunts(List<JObject> events)
    {
        var bunts = events.Where(e => ContactType(e).StartsWith("Bunt", StringComparison.OrdinalIgnoreCase)).ToList();
        var sacrifices = bunts.Where(e => Result(e, "SacrificeBunt", "SacrificeBuntDoublePlay")).ToList();
        var hitBunts = bunts.Except(sacrifices).ToList();
        JObject Grid(List<JObject> some, string success, Func<JObject, bool> succeeded) => new()
        {
            ["ShowingBunt"] = some.Count, ["Attempt"] = some.Count, ["Bip"] = some.Count, [success] = some.Count(succeeded), ["Other"] = some.Count(e => !succeeded(e)),
        };
        var empty = new List<JObject>();
        return new JObject
        {
            ["Overall"] = new JObject { ["ShowingBunt"] = bunts.Count, ["Offer"] = bunts.Count, ["Result"] = bunts.Count(e => (bool?)e["LastEventInAtbat"] == true), ["Bip"] = bunts.Count },
            ["SacrificeBuntAttemptAll"] = Grid(sacrifices, "Success", _ => true), ["SacrificeBuntAttemptNormal"] = Grid(sacrifices, "Success", _ => true),
            ["SacrificeBuntAttemptSafety"] = Grid(empty, "Success", _ => true), ["SacrificeBuntAttemptSuicide"] = Grid(empty, "Success", _ => true),
            ["HitBuntAttemptAll"] = Grid(hitBunts, "Hit", Safe), ["HitBuntAttemptStandard"] = Grid(hitBunts, "Hit", Safe),
            ["HitBuntAttemptDrag"] = Grid(empty, "Hit", Safe), ["HitBuntAttemptPush"] = Grid(empty, "Hit", Safe),
        };
    }

    /// <summary>The pitches of a group by the count they were thrown in (Ahead the batter's, more balls than strikes, and Behind the
    /// pitcher's, as the program's reports read them for a player's filter; the stolen bases' Ahead and Behind alike).</summary>
    private static JObject CountGrid(IEnumerable<JObject> pitches)
    {
        var list = pitches.ToList();
        int Balls(JObject e) => (int?)e["Count"]?["Balls"] ?? 0;
        int Strikes(JObject e) => (int?)e["Count"]?["Strikes"] ?? 0;
        int At(int b, int s) => list.Count(e => Balls(e) == b && Strikes(e) == s);
        var names = new[] { "Zero", "One", "Two", "Three" };
        var grid = new JObject
        {
            ["Total"] = list.Count,
            ["Ahead"] = list.Count(e => Balls(e) > Strikes(e)),
            ["Behind"] = list.Count(e => Strikes(e) > Balls(e)),
            ["Even"] = list.Count(e => Balls(e) == Strikes(e)),
            ["TwoStrikes"] = list.Count(e => Strikes(e) == 2),
            ["TwoStrikesExclThreeTwo"] = list.Count(e => Strikes(e) == 2 && Balls(e) != 3),
            ["HittersCount"] = list.Count(e => Balls(e) > Strikes(e)),
            ["FirstPitchStrikes"] = list.Count(e => Balls(e) == 0 && Strikes(e) == 0
                && !new[] { "Ball", "HitByPitch" }.Contains((string)e["Pitch"]?["PitchResult"], StringComparer.OrdinalIgnoreCase)),
        };
        for (var b = 0; b <= 3; b++)
            for (var s = 0; s <= 2; s++)
                grid[names[b] + names[s]] = At(b, s);
        return grid;
    }

    /// <summary>The plate appearances ending among a group's events, with the box score line they make.</summary>
    private static JObject PlateAppearances(List<JObject> events)
    {
        var ends = events.Where(e => (bool?)e["LastEventInAtbat"] == true && !string.IsNullOrEmpty((string)e["PlateAppearanceResult"])).ToList();
        var pitches = events.Where(e => e["Pitch"] is JObject).ToList();
        int Count(params string[] results) => ends.Count(e => results.Contains((string)e["PlateAppearanceResult"], StringComparer.OrdinalIgnoreCase));
        string Result(JObject e) => (string)e["PitchResult"] ?? (string)e["Pitch"]?["PitchResult"];
        var pa = ends.Count;
        var ab = ends.Count(e => !NotAtBats.Contains((string)e["PlateAppearanceResult"]));
        var hits = ends.Count(e => Hits.Contains((string)e["PlateAppearanceResult"]));
        var singles = Count("Single");
        var doubles = Count("Double", "GroundRuleDouble");
        var triples = Count("Triple");
        var homeRuns = Count("HomeRun", "HomeRunInsideThePark");
        var walks = ends.Count(e => Walks.Contains((string)e["PlateAppearanceResult"]));
        var hbp = Count("HitByPitch");
        var sf = Count("SacrificeFly");
        var bip = ends.Count(e => e["Contact"] is JObject);
        var swings = pitches.Count(e => new[] { "StrikeSwinging", "SwingingStrike", "Foul", "Bip", "BallInPlay" }.Contains(Result(e), StringComparer.OrdinalIgnoreCase));
        var misses = pitches.Count(e => new[] { "StrikeSwinging", "SwingingStrike" }.Contains(Result(e), StringComparer.OrdinalIgnoreCase));
        double Ratio(double a, double b) => b == 0 ? 0 : Math.Round(a / b, 3);
        var obp = Ratio(hits + walks + hbp, ab + walks + hbp + sf);
        var slg = Ratio(singles + 2 * doubles + 3 * triples + 4 * homeRuns, ab);
        return new JObject
        {
            ["TP"] = pitches.Count, ["PA"] = pa, ["BF"] = pa, ["G"] = events.Select(e => (string)e["Game"]?["Id"]).Distinct().Count(), ["AB"] = ab,
            ["R"] = ends.Sum(e => (bool?)e["Score"] == true ? 1 : 0), ["H"] = hits, ["Single"] = singles, ["Double"] = doubles,
            ["Triple"] = triples, ["HR"] = homeRuns, ["RBI"] = ends.Sum(e => (int?)e["Rbi"] ?? 0), ["BB"] = walks, ["IBB"] = Count("IntentionalWalk"),
            ["HBP"] = hbp, ["SO"] = Count("Strikeout"), ["K"] = Count("Strikeout"), ["SH"] = Count("SacrificeBunt"), ["SF"] = sf,
            ["Sac"] = Count("SacrificeBunt", "SacrificeFly"), ["ROE"] = Count("FieldError"), ["BIP"] = bip,
            ["BIPSafe"] = ends.Count(e => e["Contact"] is JObject && Hits.Contains((string)e["PlateAppearanceResult"])),
            ["BIPOut"] = ends.Count(e => e["Contact"] is JObject && !Hits.Contains((string)e["PlateAppearanceResult"])),
            ["Out"] = Count("Flyout", "Groundout", "Lineout", "Popout", "Forceout"),
            ["NonBIP"] = pa - bip, ["NonBIPSafe"] = walks + hbp, ["NonBIPOut"] = Count("Strikeout"),
            ["Swing"] = swings, ["SwingAndMiss"] = misses, ["Miss"] = misses, ["Contact"] = swings - misses,
            ["Chase"] = pitches.Count(e => OutOfZone(e) && new[] { "StrikeSwinging", "SwingingStrike", "Foul", "Bip", "BallInPlay" }.Contains(Result(e), StringComparer.OrdinalIgnoreCase)),
            ["Fouls"] = pitches.Count(e => string.Equals(Result(e), "Foul", StringComparison.OrdinalIgnoreCase)),
            ["FlyOuts"] = Count("Flyout"), ["GroundOut"] = Count("Groundout"), ["LineOut"] = Count("Lineout"), ["PopOut"] = Count("Popout"),
            ["AVG"] = Ratio(hits, ab), ["OBP"] = obp, ["SLG"] = slg, ["OPS"] = Math.Round(obp + slg, 3),
        };
    }

    /// <summary>A pitch out of the zone as the program's out-of-zone term counts it (zones 26 to 33; 10 to 25 are one ball off),
    /// so a chase (a swing at one) is counted over the same pitches as the chase rate's divisor.</summary>
    private static bool OutOfZone(JObject e) => (int?)e["Pitch"]?["PitchZone"] is >= 26 and <= 33;

    private static JToken Player(JObject e, string role) => role switch
    {
        "batter" => e["Batter"],
        "catcher" => e["Catcher"] ?? e["Defense"]?["Lineup"]?["Catcher"],
        _ => e["Pitcher"] ?? e["Defense"]?["Lineup"]?["Pitcher"],
    };

    /// <summary>An enum value (by name or number) as its number in the enum's names; -1 where it names none.</summary>
    internal static int Enum(string[] names, JToken value) =>
        value?.Type == JTokenType.Integer ? (int)value : Array.FindIndex(names, n => string.Equals(n, (string)value, StringComparison.OrdinalIgnoreCase));

    /// <summary>Both forms of an enum value, so an expression may name it or give its number.</summary>
    private static JToken Both(string[] names, JToken value) =>
        value == null || value.Type == JTokenType.Null ? null : new JArray((string)value, Enum(names, value));

    private static JToken Ids(params JToken[] references) =>
        new JArray(references.Where(r => r is JObject).Select(r => r["Id"]).Where(id => id != null));

    /// <summary>A copy of a document without its null fields, so that a path through one reads as missing.</summary>
    private static JObject WithoutNulls(JObject document)
    {
        var copy = (JObject)document.DeepClone();
        foreach (var empty in copy.Descendants().OfType<JProperty>().Where(p => p.Value.Type == JTokenType.Null).ToList())
            empty.Remove();
        return copy;
    }

    /// <summary>The event as the expressions read it: each keyword a field of the event, its game or its players.</summary>
    internal static JObject View(Store store, JObject e)
    {
        e = WithoutNulls(e);
        var game = store.Find("games", (string)e["Game"]?["Id"] ?? "") ?? store.Find("practicesessions", (string)e["Session"]?["Id"] ?? "");
        var pitch = e["Pitch"] as JObject;
        var contact = e["Contact"] as JObject;
        var start = e["Runners"]?["RunnerConfigurationStart"];
        var end = e["Runners"]?["RunnerConfigurationEnd"];
        var balls = (int?)e["Count"]?["Balls"] ?? 0;
        var strikes = (int?)e["Count"]?["Strikes"] ?? 0;
        var pitcher = Player(e, "pitcher");
        var catcher = Player(e, "catcher");
        var touches = new JArray((e["Touches"] as JArray ?? new JArray()).OfType<JObject>().Select(t => new JObject
        {
            ["fielder"] = t["Fielder"]?["Id"],
            ["fielderposition"] = Both(Positions, t["Fielder"]?["Position"] ?? t["NearPosition"]),
            ["fieldertouchorder"] = t["TouchOrder"],
            ["fieldingtype"] = Both(FieldingTypes, t["Fielded"]?["Type"]),
        }));
        var view = new JObject
        {
            ["game"] = e["Game"]?["Id"] ?? e["Session"]?["Id"],
            ["eventtype"] = Both(EventTypes, e["EventType"]),
            ["batter"] = e["Batter"]?["Id"],
            ["pitcher"] = pitcher?["Id"],
            ["catcher"] = catcher?["Id"] ?? "<null>",
            ["fielder"] = new JArray(touches.Select(t => t["fielder"]).Where(f => f != null)),
            ["touches"] = touches,
            ["fieldingtype"] = new JArray(touches.OfType<JObject>().SelectMany(t => PossessionQuery.Values(t, "fieldingtype")).Distinct(JToken.EqualityComparer)),
            ["onb1"] = start?["RunnerOn1b"]?["Id"] ?? "0",
            ["onb2"] = start?["RunnerOn2b"]?["Id"] ?? "0",
            ["onb3"] = start?["RunnerOn3b"]?["Id"] ?? "0",
            ["endonb1"] = end?["RunnerOn1b"]?["Id"] ?? "0",
            ["endonb2"] = end?["RunnerOn2b"]?["Id"] ?? "0",
            ["endonb3"] = end?["RunnerOn3b"]?["Id"] ?? "0",
            ["outs"] = e["PrevOuts"] ?? e["Outs"],
            ["prevouts"] = e["PrevOuts"],
            ["balls"] = balls,
            ["strikes"] = strikes,
            ["batterahead"] = balls > strikes,
            ["batterbehind"] = strikes > balls,
            ["pitcherahead"] = strikes > balls,
            ["battereven"] = balls == strikes,
            ["inning"] = e["Inning"],
            ["top"] = e["InningTop"],
            ["score"] = (int?)e["HomeTeamScore"] - (int?)e["AwayTeamScore"],
            ["pitchercount"] = e["PitcherInfo"]?["PitchesCount"],
            ["lastpitch"] = e["LastEventInAtbat"] ?? false,
            ["pitchnumber"] = e["PitchNumInPlateAppearance"],
            ["atbat"] = e["EventId"],
            ["offensiveteam"] = e["OffenseTeam"]?["Id"],
            ["defensiveteam"] = e["DefenseTeam"]?["Id"],
            ["sourceteamid"] = Ids(e["OffenseTeam"], e["DefenseTeam"]),
            ["league"] = game?["League"]?["Id"],
            ["season"] = game?["Season"]?["Id"],
            ["competition"] = game?["Competition"]?["Id"],
            ["date"] = game?["Date"],
            ["gamedayofweek"] = (int?)((DateTime?)game?["Date"])?.DayOfWeek,
            ["batterstand"] = Both(Hands, e["Batter"]?["Bats"]),
            ["pitcherthrows"] = Both(Hands, pitcher?["Throws"] ?? store.Find("players", (string)pitcher?["Id"] ?? "")?["Throws"]),
            ["batterorder"] = e["Batter"]?["BattingOrder"],
            ["batterposition"] = Both(Positions, e["Batter"]?["Position"]),
            ["atbattype"] = Both(PlateAppearanceResults, e["PlateAppearanceResult"]),
            ["label"] = new JArray((e["Labels"] as JArray ?? new JArray()).Select(l => l is JObject ? l["Id"] : l)),
        };
        if (pitch != null)
        {
            view["pitchkind"] = Both(PitchKinds, pitch["PitchKind"]);
            view["pitchtype"] = LegacyPitchTypes.TryGetValue((string)pitch["PitchResult"] ?? "", out var legacy) ? legacy : 1;
            view["pitchresult"] = pitch["PitchResult"];
            view["zone"] = pitch["PitchZone"];
            view["startspeed"] = pitch["PitchSpeedMph"];
            view["effectivespeed"] = pitch["EffectiveSpeedMph"];
            view["pitchhomeplatespeed"] = pitch["PlateSpeedMph"];
            view["spinrate"] = pitch["SpinRpm"];
            view["extensionfeet"] = pitch["ExtensionFeet"];
            view["breakx"] = pitch["BreakInchesHorizontal"];
            view["breaky"] = pitch["BreakInchesVertical"];
            view["breakinchesverticalinduced"] = pitch["BreakInchesVerticalInduced"];
            view["verticalapproachangle"] = pitch["VerticalApproachAngle"];
            view["horizontalapproachangle"] = pitch["HorizontalApproachAngle"];
            view["pitchreleaseheight"] = pitch["ReleasePositionInchesVertical"];
            view["pitchreleaseside"] = pitch["ReleasePositionInchesHorizontal"];
        }
        if (contact != null)
        {
            view["trajectory"] = Both(Trajectories, contact["ContactType"]);
            view["fieldzone"] = Both(FieldZones, contact["FieldZone"]);
            view["hardsoft"] = Both(HardSofts, contact["ContactImpact"]);
            view["exitspeed"] = contact["ExitSpeedMph"];
            view["launchangle"] = contact["LaunchAngleDegrees"];
            view["hitexitdirectionangle"] = contact["ExitDirectionAngle"];
            view["hitspinrate"] = contact["SpinRpm"];
            view["hitdistancefeet"] = contact["DistanceFeet"];
            view["distancelasttracked"] = contact["DistanceFeet"];
            view["hangtime"] = contact["BallHangTimeMillis"];
        }
        foreach (var property in view.Properties().Where(p => p.Value.Type == JTokenType.Null).ToList())
            property.Remove();
        return view;
    }
}
