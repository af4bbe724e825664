// Stand-in of the Editor's data routes: the editor area of the Pelberia web API (edits, clips, text overlays, folders,
// playlists, generic items, practice sessions, chat messages, reports), the tagging area's event tags, the tagging
// templates of the config area, the assets area, the asset check at RemoteCheckUrl, the HLS and MP4 files of a stored
// asset at VideoDeliveryHost, and the external asset service's games and arenas (SACS capture).
// Every answer is made from the store: what the data file seeded and what the program posted.
using System.Text;
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

public static class EditorRoutes
{
    private const string Editor = "/editor/api";

    public static void Map(WebApplication app, Store store)
    {
        MapEdits(app, store);
        MapClips(app, store);
        MapEditorItems(app, store);
        MapTagging(app, store);
        MapAssets(app, store);
        MapSacs(app, store);
    }

    // editor/api/edits: the user's custom edits and timelines, the deleted ones, sharing and sending.
    private static void MapEdits(WebApplication app, Store store)
    {
        const string edits = Editor + "/edits";
        app.MapPost(edits + "/Search", async (HttpRequest request) =>
        {
            var filter = (JObject)await Wire.Body(request) ?? new JObject();
            var user = Wire.UserId(request);
            var type = (int?)filter["Type"];
            var modifiedSince = (DateTime?)filter["ModifiedSince"];
            var createdSince = (DateTime?)filter["CreatedSince"];
            var sport = (string)filter["SportID"];
            var shared = (bool?)filter["IncludeSharedWithMeReadOnly"] == true;
            var found = store.Where("edits", e => !IsDeleted(e) && VisibleTo(e, user, shared)
                && (type == null || (int?)e["EditType"] == type)
                && (modifiedSince == null || (DateTime?)e["Updated"] >= modifiedSince)
                && (createdSince == null || (DateTime?)e["Created"] >= createdSince)
                && (string.IsNullOrEmpty(sport) || (string)e["Sport"]?["Id"] == sport))
                .OrderBy(e => (int?)e["Order"] ?? 0);
            return Page(found.Select(WithClipCount(store)), (int?)filter["Skip"], (int?)filter["Take"]);
        });
        app.MapPost(edits + "/GetByTypes", async (HttpRequest request) =>
        {
            var types = ((JArray)await Wire.Body(request))?.Select(t => (int)t).ToList() ?? new List<int>();
            var user = Wire.UserId(request);
            return Wire.Paged(store.Where("edits", e => !IsDeleted(e) && VisibleTo(e, user, true) && types.Contains((int?)e["EditType"] ?? 0))
                .Select(WithClipCount(store)), request);
        });
        app.MapGet(edits + "/deleted", (HttpRequest request) =>
        {
            var user = Wire.UserId(request);
            return Wire.Paged(store.Where("edits", e => IsDeleted(e) && VisibleTo(e, user, false)).Select(WithClipCount(store)), request);
        });
        app.MapPost(edits + "/BulkDelete", async (HttpRequest request) =>
        {
            foreach (var edit in Documents(store, "edits", await Wire.Body(request)))
            {
                edit["IsDeleted"] = true;
                edit["Deleted"] = DateTime.UtcNow;
                edit["Updated"] = DateTime.UtcNow;
            }
            return Wire.Ok();
        });
        async Task<IResult> Restore(HttpRequest request)
        {
            foreach (var edit in Documents(store, "edits", await Wire.Body(request)))
            {
                edit["IsDeleted"] = false;
                edit["Deleted"] = null;
                edit["Updated"] = DateTime.UtcNow;
            }
            return Wire.Ok();
        }
        app.MapPost(edits + "/Restore", Restore);
        app.MapPost(edits + "/RestoreMine", Restore);
        app.MapPost(edits + "/Reorder", async (HttpRequest request) => Reorder(store, "edits", (JObject)await Wire.Body(request)));
        app.MapPost(edits + "/setfolder", async (HttpRequest request) =>
        {
            var folder = (string)request.Query["folderId"];
            foreach (var edit in Documents(store, "edits", await Wire.Body(request)))
                edit["Folder"] = string.IsNullOrEmpty(folder) ? null : new JObject { ["Id"] = folder };
            return Wire.Ok();
        });
        async Task<IResult> SetList(HttpRequest request, string field)
        {
            var edit = store.Find("edits", (string)request.Query["editId"]);
            if (edit == null)
                return Wire.Fail("No edit has that id.");
            edit[field] = await Wire.Body(request) ?? new JArray();
            edit["Updated"] = DateTime.UtcNow;
            // The client posts the list and reads it back as the answer.
            return Wire.Json(edit[field]);
        }
        app.MapPost(edits + "/setsegments", (HttpRequest request) => SetList(request, "Segments"));
        app.MapPost(edits + "/bookmarks", (HttpRequest request) => SetList(request, "Bookmarks"));
        app.MapPut(edits + "/SetSharedWith", async (HttpRequest request) =>
        {
            var share = (JObject)await Wire.Body(request);
            var edit = store.Find("edits", (string)share?["EditId"]);
            if (edit == null)
                return Wire.Fail("No edit has that id.");
            edit["SharedWithUsersReadOnly"] = share["UsersReadOnly"] ?? new JArray();
            edit["SharedWithUsersReadWrite"] = share["UsersReadWrite"] ?? new JArray();
            return Wire.Ok();
        });
        app.MapPut(edits + "/RemoveSharedWithMe", async (HttpRequest request) =>
        {
            var user = Wire.UserId(request);
            foreach (var edit in Documents(store, "edits", await Wire.Body(request)))
                foreach (var list in new[] { "SharedWithUsersReadOnly", "SharedWithUsersReadWrite" })
                    edit[list] = new JArray((edit[list] as JArray ?? new JArray()).Where(u => (string)u != user));
            return Wire.Ok();
        });
        app.MapGet(edits + "/GetSendToUsers", (HttpRequest request) =>
        {
            var me = store.Find("users", Wire.UserId(request));
            var team = (string)me?["Team"]?["Id"];
            return Wire.Json(new JArray(store.Where("users", u => team != null && (string)u["Team"]?["Id"] == team && (string)u["Id"] != (string)me["Id"])
                .Select(u => new JObject { ["Id"] = u["Id"], ["Iid"] = u["Iid"], ["First"] = u["First"], ["Last"] = u["Last"], ["Username"] = u["Username"], ["Team"] = u["Team"] })));
        });
        // A sent edit is a copy of the edit (and of the clips asked for) owned by each target user.
        app.MapPost(edits + "/SendEdit", async (HttpRequest request) =>
        {
            var send = (JObject)await Wire.Body(request);
            var origin = store.Find("edits", (string)send?["Edit"]?["Id"]);
            if (origin == null)
                return Wire.Fail("No edit has that id.");
            var clipIds = (send["Clips"] as JArray)?.Select(c => (string)c["Id"]).ToHashSet();
            foreach (var target in send["TargetCustomers"] as JArray ?? new JArray())
            {
                var copy = (JObject)origin.DeepClone();
                copy["Id"] = null;
                copy["User"] = target.DeepClone();
                copy["Folder"] = null;
                copy["IsNewSentToUser"] = true;
                copy["OriginEditId"] = origin["Id"];
                copy["Created"] = copy["Updated"] = DateTime.UtcNow;
                var id = (string)store.Add("edits", copy)["Id"];
                foreach (var clip in store.Where("clips", c => (string)c["Edit"]?["Id"] == (string)origin["Id"] && (clipIds == null || clipIds.Count == 0 || clipIds.Contains((string)c["Id"]))).ToList())
                {
                    var clipCopy = (JObject)clip.DeepClone();
                    clipCopy["Id"] = null;
                    clipCopy["Edit"] = new JObject { ["Id"] = id };
                    store.Add("clips", clipCopy);
                }
            }
            return Results.Ok();
        });
        app.MapGet(edits + "/{id}/GetSentEdits", (string id, HttpRequest request) =>
            Wire.Paged(store.Where("edits", e => (string)e["OriginEditId"] == id).Select(WithClipCount(store)), request));
        // An invitation to an edit: its id, which ProcessEditInvitation turns back into the edit's playlist.
        app.MapGet(edits + "/{id}/invite", (string id) =>
        {
            if (store.Find("edits", id) == null)
                return Wire.Fail("No edit has that id.");
            return Wire.Ok(store.Add("editinvites", new JObject { ["Edit"] = new JObject { ["Id"] = id }, ["Created"] = DateTime.UtcNow })["Id"]);
        });
        app.MapPost(edits + "/Copy", async (HttpRequest request) =>
        {
            var copy = (JObject)await Wire.Body(request);
            var ids = new JArray();
            foreach (var edit in Documents(store, "edits", copy?["EditIds"] ?? copy?["Edits"]))
            {
                var twin = (JObject)edit.DeepClone();
                twin["Id"] = null;
                twin["User"] = new JObject { ["Id"] = Wire.UserId(request) };
                ids.Add(store.Add("edits", twin)["Id"]);
            }
            return Wire.Ok(ids);
        });
        Crud(app, store, edits, "edits", Stamp(store, "User"), shown: (e, _) => WithClipCount(store)(e));
    }

    // editor/api/clips: an edit's playlist (its clips with their text overlays, tags and media), slides, order and flags.
    private static void MapClips(WebApplication app, Store store)
    {
        const string clips = Editor + "/clips";
        IResult Playlist(string editId, HttpRequest request) =>
            Wire.Ok(new JObject
            {
                ["Items"] = PageObject(store.Where("clips", c => (string)c["Edit"]?["Id"] == editId).OrderBy(c => (int?)c["Order"] ?? 0)
                    .Select(c => EditorClip(store, Served(c, request))), request),
                ["Metadata"] = new JArray(),
            });
        app.MapGet(clips + "/GetPlaylist/{editId}", (string editId, HttpRequest request) =>
            store.Find("edits", editId) == null ? Wire.Fail("No edit has that id.") : Playlist(editId, request));
        app.MapGet(clips + "/ProcessEditInvitation/{inviteId}", (string inviteId, HttpRequest request) =>
        {
            var invite = store.Find("editinvites", inviteId);
            return invite == null ? Wire.Fail("No invitation has that id.") : Playlist((string)invite["Edit"]["Id"], request);
        });
        app.MapGet(clips + "/GetClipsByEditId/{editId}", (string editId) =>
            Wire.Ok(new JArray(store.Where("clips", c => (string)c["Edit"]?["Id"] == editId).OrderBy(c => (int?)c["Order"] ?? 0))));
        app.MapGet(clips + "/GetPlaylistClipsIds/{editId}", (string editId) =>
            Wire.Json(new JArray(store.Where("clips", c => (string)c["Edit"]?["Id"] == editId).OrderBy(c => (int?)c["Order"] ?? 0).Select(c => c["Id"]))));
        app.MapPut(clips + "/Delete", async (HttpRequest request) =>
        {
            var body = await Wire.Body(request);
            foreach (var clip in Documents(store, "clips", body))
            {
                store.Remove("clips", (string)clip["Id"]);
                Touch(store, (string)clip["Edit"]?["Id"]);
            }
            return Wire.Ok();
        });
        app.MapPut(clips + "/Reorder/{editId}", async (string editId, HttpRequest request) =>
        {
            Touch(store, editId);
            return Reorder(store, "clips", (JObject)await Wire.Body(request));
        });
        app.MapPut(clips + "/setisflagged", async (HttpRequest request) =>
        {
            var flagged = string.Equals(request.Query["isFlagged"], "true", StringComparison.OrdinalIgnoreCase);
            foreach (var clip in Documents(store, "clips", await Wire.Body(request)))
                clip["IsFlagged"] = flagged;
            return Wire.Ok();
        });
        app.MapPost(clips + "/setwatched", async (HttpRequest request) =>
        {
            foreach (var watched in (await Wire.Body(request) as JArray ?? new JArray()).OfType<JObject>())
                if (store.Find("clips", (string)watched["ClipId"]) is { } clip)
                    clip["WatchedPercent"] = watched["WatchedPercent"];
            return Wire.Ok();
        });
        // A slide: the clip (JSON part) and its image (file part) in one multipart post; the image is kept as the slide.
        app.MapPost(clips + "/AddSlideToEdit", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var file = form.Files.FirstOrDefault();
            JObject clip = null;
            foreach (var part in form.SelectMany(v => v.Value))
                clip ??= Parse(part);
            if (clip == null && form.Files.Count > 1)
                clip = Parse(await ReadText(form.Files[0]));
            var image = form.Files.LastOrDefault();
            if (clip == null || image == null)
                return Wire.Fail("A slide needs its clip and its image.");
            var slideId = Guid.NewGuid().ToString();
            store.Add("slides", new JObject { ["Id"] = slideId, ["FileName"] = image.FileName, ["Data"] = await ReadBytes(image) });
            clip["SlideID"] = slideId;
            clip["ImageType"] ??= Path.GetExtension(image.FileName)?.TrimStart('.');
            clip["Added"] = DateTime.UtcNow;
            var stored = store.Add("clips", Stamp(store, null)(request, clip));
            Touch(store, (string)clip["Edit"]?["Id"]);
            return Wire.Ok(new JObject { ["Id"] = stored["Id"], ["SlideID"] = slideId });
        });
        app.MapGet(clips + "/GetSlide/{id}", (string id) => Binary(store.Find("slides", id)));
        Crud(app, store, clips, "clips", (request, clip) =>
        {
            clip["Added"] ??= DateTime.UtcNow;
            Touch(store, (string)clip["Edit"]?["Id"]);
            return clip;
        });
    }

    // The editor area's other collections: text overlays, folders, playlists, generic items, practice sessions,
    // chat messages, local capture events, live game clips and the video-watched reports.
    private static void MapEditorItems(WebApplication app, Store store)
    {
        const string overlays = Editor + "/textOverlays";
        async Task<IResult> AddImage(HttpRequest request, string id)
        {
            var form = await request.ReadFormAsync();
            var image = form.Files.FirstOrDefault();
            if (image == null)
                return Wire.Fail("No image was sent.");
            id ??= Guid.NewGuid().ToString();
            store.Remove("overlayimages", id);
            store.Add("overlayimages", new JObject { ["Id"] = id, ["FileName"] = image.FileName, ["Data"] = await ReadBytes(image) });
            return Wire.Ok(id);
        }
        app.MapPost(overlays + "/AddImage", (HttpRequest request) => AddImage(request, null));
        app.MapPost(overlays + "/AddImage/{id}", (string id, HttpRequest request) => AddImage(request, id));
        app.MapGet(overlays + "/GetImage/{id}", (string id) => Binary(store.Find("overlayimages", id)));
        Crud(app, store, overlays, "textOverlays", Stamp(store, null));

        const string editorFolders = Editor + "/editorFolders";
        app.MapGet(editorFolders + "/type/{type:int}", (int type, HttpRequest request) =>
            Wire.Paged(store.Where("editorFolders", f => ((int?)f["ContentType"] ?? 0) == type && Owned(f, Wire.UserId(request))).OrderBy(f => (int?)f["Order"] ?? 0), request));
        app.MapPost(editorFolders + "/SetFolderParent", async (HttpRequest request) =>
        {
            var body = (JObject)await Wire.Body(request);
            var folder = store.Find("editorFolders", (string)body?["Id"]);
            if (folder == null)
                return Wire.Fail("No folder has that id.");
            folder["ParentFolder"] = string.IsNullOrEmpty((string)body["ParentId"]) ? null : new JObject { ["Id"] = body["ParentId"] };
            return Wire.Ok();
        });
        Crud(app, store, editorFolders, "editorFolders", Stamp(store, "Owner"), (request, f) => Owned(f, Wire.UserId(request)));

        const string editsFolders = Editor + "/editsfolders";
        app.MapGet(editsFolders + "/updated", (HttpRequest request) =>
        {
            var since = DateTime.TryParse(request.Query["since"], null, System.Globalization.DateTimeStyles.RoundtripKind, out var s) ? s : DateTime.MinValue;
            return Wire.Paged(store.Where("editsfolders", f => ((DateTime?)f["Updated"] ?? DateTime.MinValue) >= since && Owned(f, Wire.UserId(request))), request);
        });
        app.MapGet(editsFolders + "/sport/{sportId}/type/{type:int}", (string sportId, int type, HttpRequest request) =>
            Wire.Paged(store.Where("editsfolders", f => (string)f["Sport"]?["Id"] == sportId && ((int?)f["EditType"] ?? 0) == type && Owned(f, Wire.UserId(request))), request));
        app.MapPost(editsFolders + "/set/{id}/parent/{parentId}", (string id, string parentId) =>
        {
            var folder = store.Find("editsfolders", id);
            if (folder == null)
                return Wire.Fail("No folder has that id.");
            folder["ParentFolder"] = new JObject { ["Id"] = parentId };
            return Wire.Ok();
        });
        Crud(app, store, editsFolders, "editsfolders", Stamp(store, "Owner"), (request, f) => Owned(f, Wire.UserId(request)));

        app.MapPut(Editor + "/playlists/{id}", async (string id, HttpRequest request) =>
        {
            var playlist = (JObject)await Wire.Body(request);
            if (playlist == null)
                return Wire.Fail("No playlist was sent.");
            playlist["Id"] = id;
            if (!store.Replace("playlists", playlist))
                store.Add("playlists", playlist);
            return Wire.Ok();
        });
        Crud(app, store, Editor + "/playlists", "playlists", null);

        app.MapGet(Editor + "/genericitems/type/{type:int}", (int type, HttpRequest request) =>
            Wire.Ok(new JArray(store.Where("genericitems", g => ((int?)g["Type"] ?? 0) == type && !IsDeleted(g) && Owned(g, Wire.UserId(request))))));
        Crud(app, store, Editor + "/genericitems", "genericitems", Stamp(store, "Owner"), (request, g) => Owned(g, Wire.UserId(request)));

        const string practice = Editor + "/practicesessions";
        app.MapGet(practice + "/GetByEditId/{editId}", (string editId) =>
            Wire.Ok(store.Where("practicesessions", p => (string)p["EditId"] == editId).FirstOrDefault()));
        // A posted create request is stored as the practice session it makes (its own type name dropped).
        Crud(app, store, practice, "practicesessions", (request, p) =>
        {
            p.Remove("$type");
            return Stamp(store, "Owner")(request, p);
        }, (request, p) => Owned(p, Wire.UserId(request)));

        const string chat = Editor + "/chatmessages";
        app.MapPost(chat + "/search", async (HttpRequest request) =>
        {
            var criteria = (JObject)await Wire.Body(request) ?? new JObject();
            var user = Wire.UserId(request);
            var modifiedSince = (DateTime?)criteria["ModifiedSince"];
            var createdSince = (DateTime?)criteria["CreatedSince"];
            var found = store.Where("chatmessages", m => !IsDeleted(m) && ChatVisibleTo(store, m, user)
                    && (modifiedSince == null || ((DateTime?)m["Updated"] ?? (DateTime?)m["Created"]) >= modifiedSince)
                    && (createdSince == null || (DateTime?)m["Created"] >= createdSince))
                .OrderBy(m => (DateTime?)m["Created"])
                .Select(m => ForReader(m, user));
            return Page(found, (int?)criteria["Skip"] ?? Query(request, "skip"), (int?)criteria["Take"] ?? Query(request, "take"));
        });
        app.MapPut(chat + "/markAsRead", async (HttpRequest request) =>
        {
            var body = (JObject)await Wire.Body(request);
            var user = Wire.UserId(request);
            foreach (var (field, read) in new[] { ("ReadChatMessageIds", true), ("UnreadChatMessageIds", false) })
                foreach (var message in Documents(store, "chatmessages", body?[field]))
                {
                    var readers = new HashSet<string>((message["ReadBy"] as JArray ?? new JArray()).Select(u => (string)u));
                    if (read) readers.Add(user); else readers.Remove(user);
                    message["ReadBy"] = new JArray(readers);
                }
            return Wire.Ok();
        });
        Crud(app, store, chat, "chatmessages", (request, message) =>
        {
            var user = Wire.UserId(request);
            message = Stamp(store, "Owner")(request, message);
            message["Created"] = message["Created"] is { Type: JTokenType.Date } c && (DateTime)c > DateTime.MinValue.AddDays(1) ? c : DateTime.UtcNow;
            message["ReadBy"] ??= new JArray(user);
            Touch(store, (string)message["EditId"]);
            return message;
        }, (request, m) => ChatVisibleTo(store, m, Wire.UserId(request)), ForReader);

        Crud(app, store, Editor + "/localcaptureevents", "localcaptureevents", Stamp(store, "Owner"));
        Crud(app, store, Editor + "/taghierarchies", "taghierarchies", Stamp(store, "Owner"));

        app.MapGet(Editor + "/live/{gameId}", (string gameId, HttpRequest request) =>
        {
            var game = store.Find("games", gameId);
            var after = DateTime.TryParse(request.Query["UpdatesAfter"], null, System.Globalization.DateTimeStyles.RoundtripKind, out var a) ? a : (DateTime?)null;
            var clips = store.Where("liveclips", c => (string)c["Game"]?["Id"] == gameId && (after == null || (DateTime?)c["Updated"] > after)).ToList();
            return Wire.Ok(new JObject
            {
                ["GameFound"] = game != null,
                ["GameLoggingFinished"] = game?["LoggingFinished"],
                ["Clips"] = new JArray(clips),
                ["NextUpdatesAfter"] = clips.Select(c => (DateTime?)c["Updated"]).DefaultIfEmpty(after).Max(),
            });
        });
        async Task<IResult> Watched(HttpRequest request)
        {
            var body = await Wire.Body(request);
            foreach (var report in body is JArray list ? list.OfType<JObject>() : new[] { (JObject)body })
                if (report != null)
                    store.Add("videowatched", (JObject)report.DeepClone());
            return Wire.Ok();
        }
        app.MapPost(Editor + "/reports/videowatched", Watched);
        app.MapPost(Editor + "/reports/videowatched/bulk", Watched);
    }

    // tagging/api/eventtags and the tagging templates (config/api/tagging).
    private static void MapTagging(WebApplication app, Store store)
    {
        const string tags = "/tagging/api/eventtags";
        static bool OfEvents(JObject tag, JArray events) =>
            events.Any(e => (string)e["Id"] is { Length: > 0 } id ? (string)tag["Event"]?["Id"] == id : (uint?)e["Iid"] == (uint?)tag["Event"]?["Iid"]);
        app.MapPost(tags + "/byevents", async (HttpRequest request) =>
        {
            var events = await Wire.Body(request) as JArray ?? new JArray();
            return Wire.Paged(store.Where("eventtags", t => !IsDeleted(t) && OfEvents(t, events)), request);
        });
        app.MapPost(tags + "/byeventiids", async (HttpRequest request) =>
        {
            var iids = (await Wire.Body(request) as JArray ?? new JArray()).Select(i => (uint)i).ToHashSet();
            return Wire.Paged(store.Where("eventtags", t => !IsDeleted(t) && iids.Contains((uint?)t["Event"]?["Iid"] ?? 0)), request);
        });
        app.MapGet(tags + "/byownerteam/{teamId}", (string teamId, HttpRequest request) =>
        {
            var since = DateTime.TryParse(request.Query["updatedSince"], null, System.Globalization.DateTimeStyles.RoundtripKind, out var s) ? s : DateTime.MinValue;
            return Wire.Paged(store.Where("eventtags", t => (string)t["Team"]?["Id"] == teamId && ((DateTime?)t["Updated"] ?? DateTime.MinValue) >= since), request);
        });
        app.MapDelete(tags + "/byevents", async (HttpRequest request) =>
        {
            var events = await Wire.Body(request) as JArray ?? new JArray();
            foreach (var tag in store.Where("eventtags", t => OfEvents(t, events)).ToList())
                store.Remove("eventtags", (string)tag["Id"]);
            return Wire.Ok();
        });
        Crud(app, store, tags, "eventtags", (request, tag) =>
        {
            var user = store.Find("users", Wire.UserId(request));
            tag = Stamp(store, null)(request, tag);
            tag["User"] ??= user == null ? null : new JObject { ["Id"] = user["Id"], ["Iid"] = user["Iid"], ["First"] = user["First"], ["Last"] = user["Last"], ["Username"] = user["Username"] };
            tag["Team"] ??= user?["Team"]?.DeepClone();
            return tag;
        });

        const string templates = "/config/api/tagging";
        static JObject Ref(JObject t) => new()
        {
            ["Id"] = t["Id"], ["Iid"] = t["Iid"], ["Title"] = t["Title"], ["Owner"] = t["UserOwner"],
            ["Created"] = t["Created"], ["Updated"] = t["Updated"] ?? t["Created"], ["IsSystem"] = t["IsSystem"] ?? false,
        };
        string TeamOf(HttpRequest request) => (string)store.Find("users", Wire.UserId(request))?["Team"]?["Id"];
        app.MapGet(templates + "/team", (HttpRequest request) =>
            Wire.Paged(store.Where("taggingtemplates", t => (bool?)t["IsSystem"] != true && !IsDeleted(t) && (string)t["Team"]?["Id"] == TeamOf(request)).Select(Ref), request));
        app.MapGet(templates + "/system", (HttpRequest request) =>
            Wire.Paged(store.Where("taggingtemplates", t => (bool?)t["IsSystem"] == true && !IsDeleted(t)).Select(Ref), request));
        app.MapGet(templates + "/{id}", (string id) => store.Find("taggingtemplates", id) is { } t ? Wire.Ok(t) : Wire.Fail("No template has that id."));
        JObject NewTemplate(HttpRequest request, JObject template)
        {
            var user = store.Find("users", Wire.UserId(request));
            template["Created"] = DateTime.UtcNow;
            template["Updated"] = DateTime.UtcNow;
            template["UserOwner"] ??= user == null ? null : new JObject { ["Id"] = user["Id"], ["First"] = user["First"], ["Last"] = user["Last"], ["Username"] = user["Username"] };
            template["Team"] ??= user?["Team"]?.DeepClone();
            return template;
        }
        // The template's id comes back as the plain body.
        app.MapPost(templates, async (HttpRequest request) =>
            await Wire.Body(request) is JObject template ? Results.Text((string)store.Add("taggingtemplates", NewTemplate(request, template))["Id"]) : Wire.Fail("No template was sent."));
        app.MapPut(templates, async (HttpRequest request) =>
        {
            if (await Wire.Body(request) is not JObject template || store.Find("taggingtemplates", (string)template["Id"]) is not { } old)
                return Wire.Fail("No template has that id.");
            template["Created"] = old["Created"];
            template["Updated"] = DateTime.UtcNow;
            store.Replace("taggingtemplates", template);
            return Wire.Ok();
        });
        app.MapDelete(templates + "/team/{id}", (string id) => store.Remove("taggingtemplates", id) ? Wire.Ok() : Wire.Fail("No template has that id."));
    }

    // assets/api/assets, the asset check (RemoteCheckUrl) and the asset's video files (VideoDeliveryHost).
    private static void MapAssets(WebApplication app, Store store)
    {
        const string assets = "/assets/api/assets";
        bool OfTeam(HttpRequest request, JObject asset) =>
            (string)asset["Team"]?["Id"] == (string)store.Find("users", Wire.UserId(request))?["Team"]?["Id"];
        bool Uploaded(HttpRequest request, JObject asset) =>
            !string.Equals(request.Query["includeUploadedOnly"], "true", StringComparison.OrdinalIgnoreCase) || (bool?)asset["Uploaded"] == true;
        app.MapGet(assets, (HttpRequest request) =>
            Wire.Paged(store.Where("assets", a => !IsDeleted(a) && (string)a["User"]?["Id"] == Wire.UserId(request) && Uploaded(request, a)), request));
        app.MapGet(assets + "/team", (HttpRequest request) =>
            Wire.Paged(store.Where("assets", a => !IsDeleted(a) && OfTeam(request, a) && Uploaded(request, a)), request));
        app.MapGet(assets + "/game/{gameId}", (string gameId, HttpRequest request) =>
            Wire.Paged(store.Where("assets", a => !IsDeleted(a) && (string)a["Game"]?["Id"] == gameId), request));
        app.MapGet(assets + "/practice-session/{id}", (string id, HttpRequest request) =>
            Wire.Paged(store.Where("assets", a => !IsDeleted(a) && (string)a["PracticeSession"]?["Id"] == id), request));
        app.MapPut(assets + "/restore/bulk", async (HttpRequest request) =>
        {
            foreach (var asset in Documents(store, "assets", await Wire.Body(request)))
                asset["IsDeleted"] = false;
            return Results.Ok();
        });
        app.MapPost(assets + "/updateorders", async (HttpRequest request) =>
        {
            foreach (var (id, order) in (await Wire.Body(request) as JObject ?? new JObject()).Properties().Select(p => (p.Name, p.Value)))
                if (store.Find("assets", id) is { } asset)
                    asset["Order"] = order;
            return Results.Ok();
        });
        app.MapPost(assets, async (HttpRequest request) =>
            await Wire.Body(request) is JObject asset ? Results.Text((string)store.Add("assets", NewAsset(store, request, asset))["Id"]) : Wire.Fail("No asset was sent."));
        app.MapPost(assets + "/bulk", async (HttpRequest request) =>
            Wire.Json(new JArray((await Wire.Body(request) as JArray ?? new JArray()).OfType<JObject>().Select(a => store.Add("assets", NewAsset(store, request, a))["Id"]))));
        // The program sends its asset record without its owner (the server sets it), so the stored owner stays; the
        // server sets when it was written.
        app.MapPut(assets, async (HttpRequest request) =>
        {
            if (await Wire.Body(request) is not JObject asset)
                return Wire.Json(false);
            asset["Updated"] = DateTime.UtcNow;
            return Wire.Json(store.Replace("assets", Owned(asset, store.Find("assets", (string)asset["Id"]))));
        });
        // A deleted asset is kept, marked, so that it can be restored.
        app.MapDelete(assets + "/{id}", (string id) =>
        {
            if (store.Find("assets", id) is not { } asset)
                return Wire.Fail("No asset has that id.");
            asset["IsDeleted"] = true;
            asset["Deleted"] = DateTime.UtcNow;
            return Results.Ok();
        });
        app.MapGet(assets + "/{id}", (string id) =>
            store.Find("assets", id) is { } asset && !IsDeleted(asset) ? Wire.Ok(asset) : Wire.Fail("No asset has that id."));
        // The assets of the asset ids posted (an asset's AssetId, which the program keeps apart from its record's Id).
        app.MapPost(assets + "/bulk/get", async (HttpRequest request) => Wire.Paged((await Wire.Body(request) as JArray ?? new JArray())
            .Select(id => store.Find("assets", (string)id, "AssetId") ?? store.Find("assets", (string)id)).Where(a => a != null), request));
        app.MapPut(assets + "/bulk", async (HttpRequest request) =>
            (await Wire.Body(request) as JArray ?? new JArray()).OfType<JObject>().All(a => { a["Updated"] = DateTime.UtcNow; return store.Replace("assets", a); }) ? Wire.Ok() : Wire.Fail("No asset has that id."));

        // RemoteCheckUrl: of the asset ids posted ({"AssetIds": [...]}), those the server holds the video of.
        app.MapPost("/remotecheck", async (HttpRequest request) =>
        {
            var ids = ((await Wire.Body(request))?["AssetIds"] as JArray ?? new JArray()).Select(i => (string)i).ToList();
            return Wire.Json(new JObject { ["AssetIds"] = new JArray(ids.Where(id => store.Find("assets", id, "AssetId") is { } a && !IsDeleted(a) && (bool?)a["Uploaded"] == true)) });
        });

        // The operations area's full-game encodings (records "fullgameencodings": AssetId, Title, Date) of the asset ids
        // posted, which the Media view asks for the assets that the assets area does not hold.
        app.MapPost("/operations/api/encoder-files/getfullgameencodinginfos", async (HttpRequest request) =>
        {
            var ids = (await Wire.Body(request) as JArray ?? new JArray()).Select(i => (string)i).ToList();
            return Wire.Json(new JArray(store.Where("fullgameencodings", e => ids.Contains((string)e["AssetId"]))));
        });

        // VideoDeliveryHost: {host}{assetId}/hls/master.m3u8, its one rendition and segment, and the video file itself;
        // an asset uploaded as HLS has its own playlists and segments served as stored, each at its path under the asset.
        IResult Hls(string assetId, string path, Func<IResult> made) => StoredHlsFile(store, assetId, path) is { } stored
            ? Results.Bytes(File.ReadAllBytes(stored), path.EndsWith(".m3u8") ? "application/vnd.apple.mpegurl" : path.EndsWith(".ts") ? "video/mp2t" : "video/mp4", enableRangeProcessing: true)
            : made();
        app.MapGet("/delivery/{assetId}/hls/master.m3u8", (string assetId) => Hls(assetId, "hls/master.m3u8", () =>
            Video(store, assetId) is not { } video ? Results.NotFound()
                : Results.Text($"#EXTM3U\n#EXT-X-VERSION:3\n#EXT-X-STREAM-INF:BANDWIDTH={Bandwidth(video)},RESOLUTION={video.Asset["Width"] ?? 1280}x{video.Asset["Height"] ?? 720}\nindex.m3u8\n", "application/vnd.apple.mpegurl")));
        app.MapGet("/delivery/{assetId}/hls/index.m3u8", (string assetId) => Hls(assetId, "hls/index.m3u8", () =>
        {
            if (Video(store, assetId) is not { } video)
                return Results.NotFound();
            var seconds = Seconds(video.Asset);
            return Results.Text($"#EXTM3U\n#EXT-X-VERSION:3\n#EXT-X-TARGETDURATION:{Math.Max(1, (int)Math.Ceiling(seconds))}\n#EXT-X-MEDIA-SEQUENCE:0\n#EXTINF:{seconds.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture)},\nvideo{video.Extension}\n#EXT-X-ENDLIST\n", "application/vnd.apple.mpegurl");
        }));
        IResult Bytes(string assetId) => Video(store, assetId) is { } video
            ? Results.Bytes(video.Bytes, video.Extension == ".ts" ? "video/mp2t" : "video/mp4", enableRangeProcessing: true) : Results.NotFound();
        app.MapGet("/delivery/{assetId}/hls/video{extension}", (string assetId, string extension) => Hls(assetId, "hls/video" + extension, () => Bytes(assetId)));
        app.MapGet("/delivery/{assetId}/hls/{*path}", (string assetId, string path) => Hls(assetId, "hls/" + path, () => Results.NotFound()));
        app.MapGet("/delivery/{assetId}/mp4", Bytes);
        app.MapGet("/delivery/{assetId}/{name}.mp4", (string assetId, string name) => Bytes(assetId));
        app.MapGet("/delivery/{assetId}", Bytes);
    }

    // The external asset service (ExternalAssetEndpoint): the SACS games of the capture dialogs, their arenas and streams.
    private static void MapSacs(WebApplication app, Store store)
    {
        const string bralavan = "/externalassets/api/v1/bralavan";
        // System.Text.Json's defaults on this service's side: camelCase names.
        static IResult Json(JToken token) => Results.Content(Camel(token).ToString(Newtonsoft.Json.Formatting.None), "application/json");
        app.MapGet(bralavan + "/arenas", (HttpRequest request) =>
        {
            var search = (string)request.Query["Search"];
            return Json(new JArray(store.Where("sacsarenas", a => string.IsNullOrEmpty(search) || ((string)a["Name"] ?? "").Contains(search, StringComparison.OrdinalIgnoreCase))));
        });
        app.MapGet(bralavan + "/games", (HttpRequest request) =>
        {
            var q = request.Query;
            var search = (string)q["Search"];
            DateTime? Date(string name) => DateTime.TryParse(q[name], null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out var d) ? d : null;
            var from = Date("From") ?? Date("StartRecordingFrom");
            var until = Date("Until") ?? Date("StartRecordingUntil");
            IEnumerable<JObject> games = store.Where("sacsgames", g =>
                (string.IsNullOrEmpty(search) || ((string)g["Name"] ?? "").Contains(search, StringComparison.OrdinalIgnoreCase))
                && (from == null || (DateTime?)g["StopRecording"] >= from)
                && (until == null || (DateTime?)g["StartRecording"] <= until));
            games = ((string)q["Sort"] ?? (string)q["OrderBy"] ?? "").EndsWith(":desc") ? games.OrderByDescending(g => (DateTime?)g["StartRecording"]) : games.OrderBy(g => (DateTime?)g["StartRecording"]);
            var skip = int.TryParse(q["Skip"], out var s) ? s : 0;
            var take = int.TryParse(q["Take"], out var t) && t > 0 ? t : int.MaxValue;
            return Json(new JArray(games.Skip(skip).Take(take)));
        });
        app.MapGet(bralavan + "/games/{gameId:long}", (long gameId) =>
            store.Find("sacsgames", gameId) is { } game ? Json(game) : Results.NotFound());
        app.MapGet(bralavan + "/games/{gameId:long}/asset", (long gameId) =>
            store.Find("sacsgames", gameId) is { } game
                ? Json(game["Asset"] ?? new JObject { ["AssetId"] = game["AssetId"], ["BralavanGameId"] = gameId, ["Status"] = game["Status"] })
                : Results.NotFound());
        app.MapPost(bralavan + "/games", async (HttpRequest request) =>
        {
            if (await Wire.Body(request) is not JObject game)
                return Results.BadRequest();
            game = Pascal(game);
            game["Id"] = null;
            game["Status"] ??= 0;
            var stored = store.Add("sacsgames", game);
            stored["GameId"] = stored["Id"];
            return Json(stored);
        });
        app.MapPut(bralavan + "/games/{gameId:long}", async (long gameId, HttpRequest request) =>
        {
            if (store.Find("sacsgames", gameId) is not { } game || await Wire.Body(request) is not JObject update)
                return Results.NotFound();
            foreach (var property in Pascal(update).Properties().Where(p => p.Name != "Id" && p.Name != "GameId"))
                game[property.Name] = property.Value;
            return Results.Ok();
        });
        app.MapGet(bralavan + "/can-schedule-season/{arenaId}", (string arenaId) =>
            Json(new JArray(store.Where("sacsseasons", s => (string)s["ArenaId"] == arenaId))));
    }

    // The common routes of a read-write collection (ReadOnlyCommands and ReadWriteCommands of the web client): GET one,
    // bulk get, list, create, bulk create, update, bulk update, delete, bulk delete (a document no one holds: 404). `created` fills a new document,
    // `visible` says which documents a list shows the caller, `shown` shapes a document for the caller.
    private static void Crud(WebApplication app, Store store, string path, string collection, Func<HttpRequest, JObject, JObject> created,
        Func<HttpRequest, JObject, bool> visible = null, Func<JObject, string, JObject> shown = null)
    {
        visible ??= (_, _) => true;
        shown ??= (d, _) => d;
        app.MapGet(path + "/{id}", (string id, HttpRequest request) =>
            store.Find(collection, id) is { } d ? Wire.Ok(shown(d, Wire.UserId(request))) : Results.NotFound());
        app.MapPost(path + "/bulk/get", async (HttpRequest request) =>
            Wire.Paged(Documents(store, collection, await Wire.Body(request)).Select(d => shown(d, Wire.UserId(request))), request));
        app.MapGet(path, (HttpRequest request) =>
            Wire.Paged(store.Where(collection, d => !IsDeleted(d) && visible(request, d)).Select(d => shown(d, Wire.UserId(request))), request));
        JObject Add(HttpRequest request, JObject d)
        {
            if (d["Id"]?.Type == JTokenType.String && store.Find(collection, (string)d["Id"]) != null)
                d["Id"] = null;
            d["Updated"] = DateTime.UtcNow;
            return store.Add(collection, created?.Invoke(request, d) ?? d);
        }
        app.MapPost(path, async (HttpRequest request) =>
            await Wire.Body(request) is JObject d ? Wire.Ok(Add(request, d)["Id"]) : Wire.Fail("Nothing was sent."));
        app.MapPost(path + "/bulk", async (HttpRequest request) =>
            Wire.Ok(new JArray((await Wire.Body(request) as JArray ?? new JArray()).OfType<JObject>().Select(d => Add(request, d)["Id"]))));
        IResult Update(JObject d)
        {
            if (store.Find(collection, (string)d["Id"]) is not { } old)
                return Wire.Fail($"No document of {collection} has the id {d["Id"]}.");
            foreach (var kept in new[] { "Created", "User", "Owner", "ReadBy", "OriginEditId" })
                if (old[kept] != null && (d[kept] == null || d[kept].Type == JTokenType.Null))
                    d[kept] = old[kept];
            d["Updated"] = DateTime.UtcNow;
            store.Replace(collection, d);
            return Wire.Ok();
        }
        app.MapPut(path, async (HttpRequest request) => await Wire.Body(request) is JObject d ? Update(d) : Wire.Fail("Nothing was sent."));
        app.MapPut(path + "/bulk", async (HttpRequest request) =>
        {
            var results = (await Wire.Body(request) as JArray ?? new JArray()).OfType<JObject>().Select(Update).ToList();
            return results.FirstOrDefault(r => r is not Microsoft.AspNetCore.Http.HttpResults.ContentHttpResult { StatusCode: 200 }) ?? Wire.Ok();
        });
        app.MapDelete(path + "/{id}", (string id) => store.Remove(collection, id) ? Wire.Ok() : Wire.Fail($"No document of {collection} has the id {id}."));
        app.MapDelete(path + "/bulk", async (HttpRequest request) =>
        {
            foreach (var d in Documents(store, collection, await Wire.Body(request)))
                store.Remove(collection, (string)d["Id"]);
            return Wire.Ok();
        });
    }

    // A new document's owner (the caller, under `field`) and its creation time.
    private static Func<HttpRequest, JObject, JObject> Stamp(Store store, string field) => (request, d) =>
    {
        if (d["Created"] == null || d["Created"].Type == JTokenType.Null || (d["Created"].Type == JTokenType.Date && (DateTime)d["Created"] < new DateTime(1900, 1, 1)))
            d["Created"] = DateTime.UtcNow;
        var user = store.Find("users", Wire.UserId(request));
        if (field != null && user != null && (d[field] == null || d[field].Type == JTokenType.Null || string.IsNullOrEmpty((string)d[field]["Id"])))
            d[field] = field == "User"
                ? new JObject { ["Id"] = user["Id"], ["Iid"] = user["Iid"], ["First"] = user["First"], ["Last"] = user["Last"], ["Username"] = user["Username"], ["Team"] = user["Team"] }
                : new JObject { ["Id"] = user["Id"], ["Iid"] = user["Iid"], ["Team"] = user["Team"] == null ? null : new JObject { ["Id"] = user["Team"]["Id"] } };
        return d;
    };

    private static bool IsDeleted(JObject d) => (bool?)d["IsDeleted"] == true;

    private static bool Owned(JObject d, string user) => user == null || d["Owner"] == null || d["Owner"].Type == JTokenType.Null || (string)d["Owner"]["Id"] == user;

    private static bool VisibleTo(JObject edit, string user, bool sharedReadOnly) =>
        user == null || (string)edit["User"]?["Id"] == user
        || (edit["SharedWithUsersReadWrite"] as JArray)?.Any(u => (string)u == user) == true
        || (sharedReadOnly && (edit["SharedWithUsersReadOnly"] as JArray)?.Any(u => (string)u == user) == true);

    // A chat message is seen by those who can see its edit.
    private static bool ChatVisibleTo(Store store, JObject message, string user) =>
        store.Find("edits", (string)message["EditId"]) is not { } edit || VisibleTo(edit, user, true) || (string)message["Owner"]?["Id"] == user;

    private static JObject ForReader(JObject message, string user)
    {
        var copy = (JObject)message.DeepClone();
        copy["IsReadByCurrentUser"] = (message["ReadBy"] as JArray)?.Any(u => (string)u == user) == true;
        copy.Remove("ReadBy");
        return copy;
    }

    private static Func<JObject, JObject> WithClipCount(Store store) => edit =>
    {
        var copy = (JObject)edit.DeepClone();
        copy["ClipCount"] = store.Where("clips", c => (string)c["Edit"]?["Id"] == (string)edit["Id"]).Count();
        return copy;
    };

    private static void Touch(Store store, string editId)
    {
        if (editId != null && store.Find("edits", editId) is { } edit)
            edit["Updated"] = DateTime.UtcNow;
    }

    // A clip whose file the servers hold (a media source at a path of theirs, e.g. an asset's MP4 at the delivery route)
    // is served with that file at the servers' own address.
    private static JObject Served(JObject clip, HttpRequest request)
    {
        if (!(clip["MediaSources"] as JArray ?? new JArray()).Any(m => ((string)m["MediaIdentifier"])?.StartsWith('/') == true))
            return clip;
        var served = (JObject)clip.DeepClone();
        foreach (var source in ((JArray)served["MediaSources"]).OfType<JObject>().Where(m => ((string)m["MediaIdentifier"])?.StartsWith('/') == true))
            source["MediaIdentifier"] = $"{request.Scheme}://{request.Host}{source["MediaIdentifier"]}";
        return served;
    }

    // A clip as the edit's playlist carries it: with its media, its text overlay, the tags of its event and its angles.
    private static JObject EditorClip(Store store, JObject clip)
    {
        // A slide has no event (null).
        var eventId = (string)(clip["Event"] as JObject)?["Id"];
        var eventIid = (uint?)(clip["Event"] as JObject)?["Iid"] ?? 0;
        return new JObject
        {
            ["CustomerClip"] = clip,
            ["MediaSources"] = clip["MediaSources"] ?? new JArray(),
            ["EventInformation"] = new JArray((clip["EventData"] as JObject ?? new JObject()).Properties()
                .Select(p => new JObject { ["Name"] = p.Name, ["Type"] = p.Value.Type.ToString(), ["Value"] = p.Value.ToString() })),
            ["TextOverlay"] = store.Where("textOverlays", t => (string)t["Clip"]?["Id"] == (string)clip["Id"]).FirstOrDefault(),
            ["Tags"] = new JArray(store.Where("eventtags", t => !IsDeleted(t) && (eventId != null || eventIid != 0)
                && (eventId != null ? (string)t["Event"]?["Id"] == eventId : (uint?)t["Event"]?["Iid"] == eventIid))),
            ["Angles"] = clip["Angles"] ?? EventAngles(store, clip) ?? new JArray(),
        };
    }

    // The client sends a clip without its angles; one that stores no media plays its event's video, the angles of that
    // event (a possession) in the team site playlists.
    private static JToken EventAngles(Store store, JObject clip) =>
        (clip["MediaSources"] as JArray)?.Count > 0 || clip["Event"] is not JObject ev ? null
            : store.All("playlists").SelectMany(p => p["Clips"] as JArray ?? new JArray())
                .FirstOrDefault(c => (string)c["Id"] == (string)ev["Id"])?["Angles"];

    private static IResult Reorder(Store store, string collection, JObject orders)
    {
        foreach (var (id, order) in (orders ?? new JObject()).Properties().Select(p => (p.Name, p.Value)))
            if (store.Find(collection, id) is { } d)
                d["Order"] = order;
        return Wire.Ok();
    }

    // The stored documents whose ids a body lists (an array of ids, or of references with an Id).
    private static List<JObject> Documents(Store store, string collection, JToken ids) =>
        (ids as JArray ?? new JArray()).Select(i => i.Type == JTokenType.Object ? (string)i["Id"] : (string)i)
            .Select(id => store.Find(collection, id)).Where(d => d != null).ToList();

    private static int? Query(HttpRequest request, string name) => int.TryParse(request.Query[name], out var v) ? v : null;

    private static JObject PageObject(IEnumerable<JToken> items, HttpRequest request)
    {
        var all = items.ToList();
        var skip = Query(request, "skip") ?? 0;
        var take = Query(request, "take") is > 0 and var t ? t : all.Count;
        return new JObject { ["Failed"] = false, ["Errors"] = new JArray(), ["Result"] = new JArray(all.Skip(skip).Take(take)), ["TotalRecords"] = all.Count };
    }

    // A page whose skip and take the request's body gives.
    private static IResult Page(IEnumerable<JToken> items, int? skip, int? take)
    {
        var all = items.ToList();
        return Wire.Json(new JObject
        {
            ["Failed"] = false,
            ["Errors"] = new JArray(),
            ["Result"] = new JArray(all.Skip(skip ?? 0).Take(take is > 0 ? take.Value : all.Count)),
            ["TotalRecords"] = all.Count,
        });
    }

    private static IResult Binary(JObject file) =>
        file == null ? Wire.Fail("No file has that id.") : Results.Bytes((byte[])file["Data"], "application/octet-stream", (string)file["FileName"]);

    private static JObject Parse(string text)
    {
        try { return JObject.Parse(text); }
        catch (Newtonsoft.Json.JsonException) { return null; }
    }

    private static async Task<byte[]> ReadBytes(IFormFile file)
    {
        using var memory = new MemoryStream();
        await file.CopyToAsync(memory);
        return memory.ToArray();
    }

    private static async Task<string> ReadText(IFormFile file) => Encoding.UTF8.GetString(await ReadBytes(file));

    private static JObject NewAsset(Store store, HttpRequest request, JObject asset)
    {
        var user = store.Find("users", Wire.UserId(request));
        asset["Created"] = asset["Updated"] = DateTime.UtcNow;
        return Owned(asset, new JObject
        {
            ["User"] = user == null ? null : new JObject { ["Id"] = user["Id"], ["Iid"] = user["Iid"], ["Username"] = user["Username"] },
            ["Team"] = user?["Team"]?.DeepClone(),
        });
    }

    // The asset's user and team, where it names none (absent or null), are the owner's.
    private static JObject Owned(JObject asset, JObject owner)
    {
        foreach (var field in new[] { "User", "Team" })
            if (asset[field] is null or { Type: JTokenType.Null })
                asset[field] = owner?[field]?.DeepClone();
        return asset;
    }

    // The bytes of an asset's video (found by its AssetId or Id) and their kind: what the upload service stored for the
    // asset's finished upload ("assetUploads", the file's content beside the upload routes' own), else the file under
    // Data/ that the asset's "File" names.
    private static (JObject Asset, byte[] Bytes, string Extension)? Video(Store store, string assetId)
    {
        var asset = store.Find("assets", assetId, "AssetId") ?? store.Find("assets", assetId);
        if (asset == null || IsDeleted(asset))
            return null;
        foreach (var (file, path) in StoredFiles(store, asset))
            return (asset, File.ReadAllBytes(path), Path.GetExtension((string)file["relativeFilePath"] ?? ".mp4"));
        var shipped = (string)asset["File"] is { Length: > 0 } name ? Path.Combine(AppContext.BaseDirectory, "Data", name) : null;
        return shipped != null && File.Exists(shipped) ? (asset, File.ReadAllBytes(shipped), Path.GetExtension(shipped)) : null;
    }

    // Where the file of an asset's finished (or running live) upload at a relative path (an HLS upload's hls/master.m3u8,
    // its playlists and segments) is stored, or null.
    private static string StoredHlsFile(Store store, string assetId, string relativePath) =>
        (store.Find("assets", assetId, "AssetId") ?? store.Find("assets", assetId)) is { } asset && !IsDeleted(asset)
            ? StoredFiles(store, asset).FirstOrDefault(f => (string)f.File["relativeFilePath"] == relativePath).Path
            : null;

    // The finished files of the asset's finished uploads and of its live upload while it runs (the latest upload and
    // file first: a live capture's playlist is sent again as it grows) whose bytes are stored, and where.
    private static IEnumerable<(JObject File, string Path)> StoredFiles(Store store, JObject asset)
    {
        static string Safe(string name) => string.Concat(name.Select(c => char.IsLetterOrDigit(c) || c == '-' ? c : '_'));
        foreach (var upload in store.Where("assetUploads", u => ((string)u["status"] == "finished" || (bool?)u["isLive"] == true)
                     && ((string)u["assetId"] == (string)asset["AssetId"] || (string)u["assetId"] == (string)asset["Id"])).Reverse())
            foreach (var file in (upload["files"] as JArray ?? new JArray()).OfType<JObject>().Where(f => (string)f["status"] == "finished").Reverse())
            {
                var path = Path.Combine(UploadRoutes.Root ?? "", Safe((string)upload["id"]), Safe((string)file["id"]), "content");
                if (File.Exists(path))
                    yield return (file, path);
            }
    }

    private static double Seconds(JObject asset) =>
        TimeSpan.TryParse((string)asset["Length"], System.Globalization.CultureInfo.InvariantCulture, out var length) && length > TimeSpan.Zero ? length.TotalSeconds : 10;

    private static long Bandwidth((JObject Asset, byte[] Bytes, string Extension) video) => (long)(video.Bytes.Length * 8 / Seconds(video.Asset));

    /// <summary>
    /// Only the first letter of each property name is lowered here, at every depth (AssetId gives
    /// assetId, but ID gives iD). System.Text.Json's camelCase policy instead lowers the whole
    /// leading run of capitals, so ID gives id there.
    /// </summary>
    private static JToken Camel(JToken token) => token switch
    {
        JObject o => new JObject(o.Properties().Select(p => new JProperty(char.ToLowerInvariant(p.Name[0]) + p.Name[1..], Camel(p.Value)))),
        JArray a => new JArray(a.Select(Camel)),
        _ => token.DeepClone(),
    };

    private static JObject Pascal(JObject o) =>
        new(o.Properties().Select(p => new JProperty(char.ToUpperInvariant(p.Name[0]) + p.Name[1..], p.Value is JObject c ? Pascal(c) : p.Value.DeepClone())));
}
