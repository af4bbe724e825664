// Stand-in of Baseball's practice routes (the baseball API's practice sessions, their players and events, the training
// workout groups and labels, as 020's practice commands call them for 064's web providers). The records are the store's
// "practicesessions" (bullpen, batting practice, sim game and training workout sessions of the caller's team),
// "practicesessionplayers", "baseballpracticeevents" (PracticeEventEntity documents), "trainingworkoutgroups" and
// "trainingworkoutlabels", seeded from Data/baseball-practice.json. Each collection answers the read-write commands
// (get one, get by ids, list, create, update, delete, restore); a deleted record is kept, marked, until restored.
using Newtonsoft.Json.Linq;
using static Pelberia.Servers.SharedAreas;

namespace Pelberia.Servers;

public static class BaseballPracticeRoutes
{
    private const string Deleted = "_Deleted";

    public static void Map(WebApplication app, Store store)
    {
        var baseball = SharedAreas.SignedIn(app.MapGroup("/baseball/api"), store);

        baseball.MapGet("/practicesessions/currentuserteam", (HttpRequest request) =>
            Wire.Paged(TeamRecords(store, "practicesessions", request).OrderByDescending(s => (DateTime?)s["Date"]), request));
        baseball.MapPost("/practicesessions/search", async (HttpRequest request) =>
        {
            var search = await Wire.Body(request) as JObject ?? new JObject();
            var from = (DateTime?)search["StartDate"] ?? (DateTime?)search["From"];
            var to = (DateTime?)search["EndDate"] ?? (DateTime?)search["To"];
            var types = (search["Types"] ?? search["PracticeSessionTypes"]) as JArray;
            return Wire.Paged(TeamRecords(store, "practicesessions", request).Where(s =>
                (from == null || (DateTime)s["Date"] >= from.Value.Date) && (to == null || (DateTime)s["Date"] <= to.Value)
                && (types == null || types.Count == 0 || types.Any(t => SameEnum(t, s["Type"], PracticeTypes)))), request);
        });

        baseball.MapGet("/training-workout-labels/currentuserteam", (HttpRequest request) =>
            Wire.Paged(TeamRecords(store, "trainingworkoutlabels", request), request));

        baseball.MapGet("/training-workout-groups/session/{session}", (HttpRequest request, string session) =>
            Wire.Paged(Groups(store).Where(g => Id(g["Session"]) == session).OrderBy(g => (int?)g["Index"]), request));
        baseball.MapPost("/training-workout-groups/by-sessions", async (HttpRequest request) =>
        {
            var sessions = Set(await Wire.Body(request));
            return Wire.Paged(Groups(store).Where(g => sessions.Contains(Id(g["Session"]) ?? "")), request);
        });

        baseball.MapGet("/practice-session-players/session/{session}", (HttpRequest request, string session) =>
            Wire.Paged(Live(store, "practicesessionplayers").Where(p => Id(p["Session"]) == session), request));
        foreach (var route in new[] { "by-sessions", "starting-by-sessions" })
            baseball.MapPost($"/practice-session-players/{route}", async (HttpRequest request) =>
            {
                var sessions = Set(await Wire.Body(request));
                return Wire.Paged(Live(store, "practicesessionplayers").Where(p => sessions.Contains(Id(p["Session"]) ?? "")), request);
            });

        // A session's events in the order they were logged; the source names the kind of data, which the stored events share.
        baseball.MapGet("/practice-events/session/{session}/{source}", (HttpRequest request, string session) =>
            Wire.Paged(SessionEvents(store, session), request));
        // The sessions' substitutions, paged by the body's skip and take.
        baseball.MapPost("/practice-events/sessions/substitutions", async (HttpRequest request) =>
        {
            var body = await Wire.Body(request) as JObject ?? new JObject();
            var sessions = Set(body["SessionIds"]);
            var substitutions = Live(store, "baseballpracticeevents")
                .Where(e => sessions.Contains(Id(e["Session"]) ?? "") && (string)e["EventType"] is "Substitution" or "13").ToList();
            return Wire.Json(new JObject
            {
                ["Failed"] = false, ["Errors"] = new JArray(), ["TotalRecords"] = substitutions.Count,
                ["Result"] = new JArray(substitutions.Skip((int?)body["Skip"] ?? 0).Take((int?)body["Take"] ?? substitutions.Count)),
            });
        });
        // The annotations of the sessions (or games) posted, by the parent they name.
        baseball.MapPost("/annotations/getbyparent/{type}", async (HttpRequest request) =>
        {
            var parents = Set(await Wire.Body(request));
            return Wire.Paged(store.Where("baseballannotations", a => parents.Contains((string)a["GameId"] ?? Id(a["Parent"]) ?? "")), request);
        });
        baseball.MapPut("/practice-events/save", async (HttpRequest request) =>
        {
            var saved = new JArray();
            foreach (var e in ((await Wire.Body(request))?["Events"] as JArray ?? new JArray()).OfType<JObject>())
            {
                if (!store.Replace("baseballpracticeevents", e))
                    store.Add("baseballpracticeevents", e);
                saved.Add(e["Id"]);
            }
            return Wire.Json(saved);
        });
        baseball.MapPost("/practice-event-assets/{source}/ids", async (HttpRequest request) =>
        {
            var sessions = Set(await Wire.Body(request));
            return Wire.Json(new JArray(Live(store, "trainingworkoutgroups").Where(g => sessions.Contains(Id(g["Session"]) ?? ""))
                .SelectMany(g => g["AssetIds"] as JArray ?? new JArray()).Distinct()));
        });

        foreach (var (path, collection) in new[]
                 {
                     ("practicesessions", "practicesessions"), ("practice-session-players", "practicesessionplayers"),
                     ("practice-events", "baseballpracticeevents"), ("training-workout-groups", "trainingworkoutgroups"),
                     ("training-workout-labels", "trainingworkoutlabels"),
                 })
            MapReadWrite(baseball, store, path, collection);
    }

    private static readonly string[] PracticeTypes = { "Unknown", "SimGame", "Bullpen", "BattingPractice", "TrainingWorkout", "PitchVelocity", "HitTrajectory" };

    /// <summary>The read-write commands of one kind of record (020's ReadOnlyCommands and ReadWriteCommands).</summary>
    private static void MapReadWrite(RouteGroupBuilder group, Store store, string path, string collection)
    {
        group.MapGet($"/{path}", (HttpRequest request) => Wire.Paged(Live(store, collection), request));
        group.MapGet($"/{path}/{{id}}", (string id) =>
            store.Find(collection, id) is { } found && found[Deleted] == null ? Wire.Ok(found) : Wire.Fail($"No {path} record {id}."));
        group.MapPost($"/{path}/bulk/get", async (HttpRequest request) =>
        {
            var ids = Set(await Wire.Body(request));
            return Wire.Paged(Live(store, collection).Where(d => ids.Contains((string)d["Id"] ?? ""))
                .Select(d => collection == "baseballpracticeevents" ? WithSession(store, d) : d), request);
        });
        group.MapPost($"/{path}", async (HttpRequest request) =>
            await Wire.Body(request) is JObject item ? Wire.Ok(store.Add(collection, Owned(store, request, item))["Id"]) : Wire.Fail("A record is expected."));
        group.MapPost($"/{path}/bulk", async (HttpRequest request) =>
            Wire.Ok(new JArray(((await Wire.Body(request)) as JArray ?? new JArray()).OfType<JObject>()
                .Select(item => store.Add(collection, Owned(store, request, item))["Id"]))));
        group.MapPut($"/{path}", async (HttpRequest request) =>
            await Wire.Body(request) is JObject item && store.Replace(collection, Owned(store, request, item)) ? Wire.Ok() : Wire.Fail("No such record."));
        group.MapPut($"/{path}/bulk", async (HttpRequest request) =>
        {
            var items = ((await Wire.Body(request)) as JArray ?? new JArray()).OfType<JObject>().ToList();
            return items.All(item => store.Replace(collection, Owned(store, request, item))) ? Wire.Ok() : Wire.Fail("No such record.");
        });
        group.MapDelete($"/{path}/{{id}}", (string id) => Mark(store, collection, new[] { id }, true));
        group.MapDelete($"/{path}/bulk", async (HttpRequest request) => Mark(store, collection, Set(await Wire.Body(request)), true));
        group.MapPut($"/{path}/restore/bulk", async (HttpRequest request) => Mark(store, collection, Set(await Wire.Body(request)), false));
    }

    private static IResult Mark(Store store, string collection, IEnumerable<string> ids, bool deleted)
    {
        foreach (var id in ids)
            if (store.Find(collection, id) is { } found)
            {
                if (deleted)
                    found[Deleted] = true;
                else
                    found.Remove(Deleted);
            }
        return Wire.Ok();
    }

    /// <summary>A record without an owner is the caller's (and so of the caller's team).</summary>
    private static JObject Owned(Store store, HttpRequest request, JObject item)
    {
        if (item["Owner"] is not JObject && Caller(store, request) is { } caller)
            item["Owner"] = new JObject { ["Id"] = caller["Id"], ["Iid"] = caller["Iid"], ["Team"] = new JObject { ["Id"] = Id(caller["Team"]), ["Iid"] = caller["Team"]?["Iid"] } };
        return item;
    }

    internal static IEnumerable<JObject> SessionEvents(Store store, string session) =>
        Live(store, "baseballpracticeevents").Where(e => Id(e["Session"]) == session).OrderBy(e => (int?)e["EventNumInGame"]);

    /// <summary>
    /// The event with its practice session's record in place of the session's reference, as the events asked for by id
    /// carry it (its date, teams and league; the events are stored with the session's id alone).
    /// </summary>
    private static JObject WithSession(Store store, JObject e)
    {
        if (store.Find("practicesessions", Id(e["Session"]) ?? "") is not { } session)
            return e;
        var copy = (JObject)e.DeepClone();
        copy["Session"] = session.DeepClone();
        return copy;
    }

    /// <summary>The workout groups, each with its practice session's record in place of the session's reference, as the client reads it.</summary>
    private static IEnumerable<JObject> Groups(Store store) => Live(store, "trainingworkoutgroups").Select(g =>
    {
        var group = (JObject)g.DeepClone();
        if (store.Find("practicesessions", Id(g["Session"]) ?? "") is { } session)
            group["Session"] = session.DeepClone();
        return group;
    });

    private static IEnumerable<JObject> Live(Store store, string collection) => store.Where(collection, d => d[Deleted] == null);

    /// <summary>The records owned by the caller's team.</summary>
    private static IEnumerable<JObject> TeamRecords(Store store, string collection, HttpRequest request)
    {
        var team = Id(Caller(store, request)?["Team"]);
        return Live(store, collection).Where(d => team != null && Id(d["Owner"]?["Team"]) == team);
    }

    private static bool SameEnum(JToken a, JToken b, string[] names) =>
        BaseballReportRoutes.Enum(names, a) == BaseballReportRoutes.Enum(names, b);

    private static HashSet<string> Set(JToken ids) =>
        (ids as JArray)?.Values<string>().Where(i => i != null).ToHashSet(StringComparer.OrdinalIgnoreCase) ?? new HashSet<string>();
}
