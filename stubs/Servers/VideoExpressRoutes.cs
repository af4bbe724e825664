// Stand-in of the VideoExpress REST API (090's IVideoExpressApiService under /videoexpress/api) and its file downloads.
// JSON as the program's client reads it: System.Text.Json, camelCase, enums as camelCase strings, documents in 043's
// shapes. The caller is the customer whose userId is the sub of the bearer token (the film exchange activation calls
// come without a token and carry an invite's access code). Records live in the store's vx* collections, seeded from
// Data/videoexpress.json: customers (each with its sports, angles and config), seasons (a league's season), teams
// (with the league seasons they play in), games (a game's video is a stored file, see VideoExpressClips.cs), uploads
// and their files (a seeded file's bytes are a stored file, a program's are those it sent to the upload service),
// downloads and film exchange invites. A download's files are served here: raw and data files ranged under
// /videoexpress/files, a game's full video as a delivery clip (/clip/...).
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

public static class VideoExpressRoutes
{
    private const string Customers = "vxCustomers";
    private const string Seasons = "vxSeasons";
    private const string Teams = "vxTeams";
    private const string Games = "vxGames";
    private const string Uploads = "vxUploads";
    private const string UploadFiles = "vxUploadFiles";
    private const string Downloads = "vxDownloads";
    private const string Invites = "vxInvites";

    private static readonly Dictionary<string, string> TypeNames = new()
    {
        ["gameVideoRaw"] = "Raw Game Video", ["gameVideoFull"] = "Full Game Video", ["nonGame"] = "Non-Game Video", ["gameData"] = "Game Data",
    };

    public static void Map(WebApplication app, Store store)
    {
        var data = Path.Combine(AppContext.BaseDirectory, "Data");
        var api = app.MapGroup("/videoexpress/api");

        // League framework

        api.MapGet("/customer", (HttpRequest request) => WithCustomer(request, store, customer =>
        {
            var reply = (JObject)customer.DeepClone();
            reply.Remove("config");
            reply.Remove("firstName");
            reply.Remove("lastName");
            return Wire.Json(reply);
        }));

        api.MapGet("/customer/config", (HttpRequest request) => WithCustomer(request, store, customer =>
            Wire.Json(customer["config"] ?? new JObject { ["useLegacyApi"] = false, ["useLegacyUploads"] = false })));

        api.MapGet("/seasons", (HttpRequest request, uint sportTypeId) => WithCustomer(request, store, customer =>
        {
            var team = store.Find(Teams, (long)customer["customerTeamId"], "id");
            var played = team?["seasons"]?.Select(s => ((long)s["leagueId"], (long)s["seasonId"])).ToHashSet() ?? new();
            return Wire.Json(new JArray(store.Where(Seasons, s => (long)s["sportTypeId"] == sportTypeId && played.Contains(((long)s["leagueId"], (long)s["seasonId"])))));
        }));

        api.MapGet("/teams", (HttpRequest request, uint leagueId, uint seasonId, bool forDownload) => WithCustomer(request, store, customer =>
        {
            var teams = TeamsOf(store, leagueId, seasonId);
            // For a download only the teams with a game whose video can be had.
            if (forDownload)
                teams = teams.Where(t => GamesOf(store, leagueId, seasonId, (long)t["id"]).Any(g => HasVideo(store, data, g))).ToList();
            return Wire.Json(new JArray(teams.Select(t => TeamRef(store, (long)t["id"]))));
        }));

        // Games

        api.MapGet("/games", (HttpRequest request, uint leagueId, uint seasonId, uint teamId, bool includeAngleUploadProgress,
            bool includeAngleUploadProgressFromLinkedGames, bool includeGameTrackerWorkflowFlags, bool includeBoxScoreUploadJobIds,
            bool includeAngleUploadProgressFromEncodedVideo) => WithCustomer(request, store, customer =>
        {
            return Wire.Json(new JArray(GamesOf(store, leagueId, seasonId, teamId).OrderBy(g => (DateTime)g["date"]).Select(game =>
            {
                var uploads = UploadsOf(store, (long)game["id"]);
                var video = uploads.Where(u => (string)u["uploadType"] == "game").ToList();
                var reply = new JObject
                {
                    ["id"] = game["id"],
                    ["leagueId"] = game["leagueId"],
                    ["date"] = game["date"],
                    ["name"] = game["name"],
                    ["videoUploadCompleted"] = video.Any(u => (bool)u["isComplete"]),
                    ["hasDataUploads"] = uploads.Any(u => IsData(u) && (bool)u["isComplete"]),
                    ["hasFullGameUploads"] = VideoClips.Source(data, game) != null,
                    ["teamA"] = TeamRef(store, (long)game["teamA"]),
                    ["teamB"] = TeamRef(store, (long)game["teamB"]),
                };
                if (includeAngleUploadProgress || includeAngleUploadProgressFromEncodedVideo)
                {
                    var progress = new JArray();
                    if (includeAngleUploadProgress)
                        foreach (var upload in video)
                            foreach (var angle in FilesOf(store, (long)upload["id"]).GroupBy(f => (long)f["angleId"]))
                                progress.Add(new JObject
                                {
                                    ["angleId"] = angle.Key,
                                    ["teamId"] = UploaderTeam(store, upload),
                                    ["percent"] = (bool)upload["isComplete"] ? 100 : (int)angle.Average(f => (long?)f["percent"] ?? 0),
                                    ["videoSource"] = (bool?)upload["tvSource"] == true ? "tv" : "upload",
                                });
                    // The game's encoded video stands for the angle it was recorded from.
                    if (includeAngleUploadProgressFromEncodedVideo && game["videoAngleId"] != null && VideoClips.Source(data, game) != null)
                        progress.Add(new JObject { ["angleId"] = game["videoAngleId"], ["teamId"] = game["teamA"], ["percent"] = 100, ["videoSource"] = "upload" });
                    reply["anglesUploadProgress"] = progress;
                }
                if (includeGameTrackerWorkflowFlags)
                    reply["gameTrackerWorkflowFlags"] = game["gameTrackerWorkflowFlags"] ?? new JObject
                    {
                        ["hasAwayTeamPitchCharts"] = false, ["hasHomeTeamPitchCharts"] = false, ["hasIngestedCharts"] = false,
                    };
                if (includeBoxScoreUploadJobIds)
                    reply["boxScoreUploadJobIds"] = new JArray(uploads.Where(u => (string)u["uploadType"] == "boxScoreOrPlayByPlay" && (bool)u["isComplete"]).Select(u => u["id"]));
                return reply;
            })));
        }));

        api.MapGet("/games/{gameId}/raw-uploads", (HttpRequest request, uint gameId) => WithCustomer(request, store, customer =>
        {
            var angles = store.All(Customers).SelectMany(c => c["angles"] ?? new JArray()).GroupBy(a => (long)a["id"]).ToDictionary(g => g.Key, g => (string)g.First()["name"]);
            return Wire.Json(new JArray(UploadsOf(store, gameId).Where(u => (string)u["uploadType"] == "game").Select(upload =>
            {
                var files = FilesOf(store, (long)upload["id"]);
                return new JObject
                {
                    ["gameId"] = gameId,
                    ["uploadJobId"] = upload["id"],
                    ["uploadDate"] = upload["startDate"],
                    ["quality"] = (bool?)upload["highQuality"] == true ? "HD" : "SD",
                    ["source"] = (bool?)upload["tvSource"] == true ? "TV" : "Camera",
                    ["totalFiles"] = files.Count,
                    ["totalGB"] = Math.Round(files.Sum(f => (long)f["fileSize"]) / 1e9, 3),
                    ["totalMP4s"] = files.Count(f => ((string)f["fileName"]).EndsWith(".mp4", StringComparison.OrdinalIgnoreCase)),
                    ["encoderFiles"] = 0,
                    ["angle"] = string.Join(", ", files.Select(f => angles.GetValueOrDefault((long)f["angleId"])).Where(n => n != null).Distinct()),
                    ["team"] = TeamRef(store, UploaderTeam(store, upload)),
                };
            })));
        }));

        api.MapGet("/games/{gameId}/raw-video-files", (HttpRequest request, uint gameId) => WithCustomer(request, store, customer =>
            Wire.Json(new JArray(UploadsOf(store, gameId).Where(u => (string)u["uploadType"] == "game").SelectMany(upload =>
                FilesOf(store, (long)upload["id"]).Select(file => new JObject
                {
                    ["uploadFileId"] = file["id"],
                    ["uploadJobId"] = upload["id"],
                    ["angleId"] = file["angleId"],
                    ["angleIndex"] = file["angleIndex"],
                    ["fileName"] = file["fileName"],
                    ["fileProgressPercent"] = (bool)file["complete"] ? 100 : file["percent"] ?? 0,
                    ["tvSource"] = upload["tvSource"] ?? false,
                }))))));

        // Uploads

        api.MapPost("/uploads", async (HttpRequest request) =>
        {
            var body = await Wire.Body(request) as JObject;
            return WithCustomer(request, store, customer =>
            {
                if (body == null)
                    return Results.BadRequest();
                var type = (string)body["uploadType"];
                JObject game;
                if (type == "nonGame")
                {
                    if (string.IsNullOrWhiteSpace((string)body["name"]))
                        return Problem("A non-game upload needs its name");
                    // A non-game upload gets a game of its own, in the customer's league.
                    var season = store.Where(Seasons, s => (long)s["leagueId"] == (long)customer["customerLeagueId"]).OrderByDescending(s => (long)s["seasonId"]).FirstOrDefault();
                    game = store.Add(Games, new JObject
                    {
                        ["id"] = 0,
                        ["leagueId"] = customer["customerLeagueId"],
                        ["seasonId"] = season?["seasonId"],
                        ["date"] = DateTime.UtcNow,
                        ["name"] = body["name"],
                        ["teamA"] = customer["customerTeamId"],
                        ["teamB"] = customer["customerTeamId"],
                        ["nonGame"] = true,
                    }, "id");
                }
                else
                {
                    game = store.Find(Games, (long?)body["gameId"] ?? 0, "id");
                    if (game == null || (bool?)game["nonGame"] == true)
                        return Problem("The upload's game was not found");
                }
                var now = DateTime.UtcNow;
                var upload = store.Add(Uploads, new JObject
                {
                    ["id"] = 0,
                    ["customerId"] = customer["customerId"],
                    ["gameId"] = game["id"],
                    ["uploadSystem"] = body["uploadSystem"] ?? "uploadService",
                    ["uploadId"] = null,
                    ["startDate"] = now,
                    ["endDate"] = null,
                    ["gameDate"] = game["date"],
                    ["lastStatusUpdate"] = now,
                    ["leagueName"] = LeagueName(store, (long)game["leagueId"]),
                    ["gameName"] = game["name"],
                    ["angles"] = "",
                    ["path"] = null,
                    ["destination"] = "aws:us-east-1",
                    ["bitrate"] = 0,
                    ["isComplete"] = false,
                    ["isVideo"] = type is "game" or "nonGame",
                    ["ripFiles"] = body["rip"] ?? false,
                    ["uploadType"] = type,
                    ["name"] = body["name"],
                    ["comment"] = body["comment"],
                    ["highQuality"] = body["highQuality"] ?? false,
                    ["tvSource"] = body["tvSource"] ?? false,
                    ["version"] = body["version"],
                    ["percent"] = 0,
                }, "id");
                upload["path"] = $"customers/{customer["customerId"]}/uploads/{upload["id"]}";
                return Wire.Json(UploadReply(store, upload));
            });
        });

        api.MapGet("/uploads", (HttpRequest request) => WithCustomer(request, store, customer =>
            Wire.Json(new JArray(store.Where(Uploads, u => (long)u["customerId"] == (long)customer["customerId"]).Select(u => UploadReply(store, u))))));

        api.MapGet("/uploads/non-game", (HttpRequest request) => WithCustomer(request, store, customer =>
            Wire.Json(new JArray(store.Where(Uploads, u => (string)u["uploadType"] == "nonGame" && UploaderTeam(store, u) == (long)customer["customerTeamId"]).Select(upload =>
            {
                var game = store.Find(Games, (long)upload["gameId"], "id");
                var by = store.Find(Customers, (long)upload["customerId"], "customerId");
                return new JObject
                {
                    ["gameId"] = upload["gameId"],
                    ["leagueId"] = game?["leagueId"] ?? 0,
                    ["uploadJobId"] = upload["id"],
                    ["uploadSystem"] = upload["uploadSystem"],
                    ["name"] = upload["name"] ?? game?["name"],
                    ["date"] = upload["startDate"],
                    ["uploadedBy"] = new JObject { ["id"] = by?["customerId"] ?? 0, ["teamId"] = by?["customerTeamId"] ?? 0, ["firstName"] = by?["firstName"], ["lastName"] = by?["lastName"] },
                };
            })))));

        api.MapGet("/uploads/files", (HttpRequest request) => WithCustomer(request, store, customer =>
        {
            var ids = request.Query["uploadJobsIds"].Select(long.Parse).ToHashSet();
            return Wire.Json(new JArray(store.Where(UploadFiles, f => ids.Contains((long)f["uploadId"])).Select(f => new JObject
            {
                ["uploadFileId"] = f["id"],
                ["uploadJobId"] = f["uploadId"],
                ["fileSize"] = f["fileSize"],
                ["fileName"] = f["fileName"],
                ["originalPath"] = f["originalPath"],
            })));
        }));

        api.MapGet("/uploads/{uploadId}", (HttpRequest request, uint uploadId) => WithUpload(request, store, uploadId, (customer, upload) =>
            Wire.Json(UploadReply(store, upload))));

        api.MapPatch("/uploads/{uploadId}", async (HttpRequest request, uint uploadId) =>
        {
            var body = await Wire.Body(request) as JObject;
            return WithUpload(request, store, uploadId, (customer, upload) =>
            {
                if (body == null)
                    return Results.BadRequest();
                lock (store.Gate)
                {
                    if (!string.IsNullOrEmpty((string)body["uploadId"]))
                        upload["uploadId"] = body["uploadId"];
                    upload["percent"] = body["percent"] ?? upload["percent"];
                    upload["bitrate"] = body["bitrate"] ?? upload["bitrate"];
                    upload["lastStatusUpdate"] = DateTime.UtcNow;
                    if ((bool?)body["complete"] == true && !(bool)upload["isComplete"])
                    {
                        upload["isComplete"] = true;
                        upload["endDate"] = DateTime.UtcNow;
                    }
                }
                return Results.NoContent();
            });
        });

        api.MapDelete("/uploads/{uploadId}", (HttpRequest request, uint uploadId) => WithUpload(request, store, uploadId, (customer, upload) =>
        {
            store.Remove(Uploads, uploadId, "id");
            foreach (var file in FilesOf(store, uploadId))
                store.Remove(UploadFiles, (long)file["id"], "id");
            if ((bool?)store.Find(Games, (long)upload["gameId"], "id")?["nonGame"] == true)
                store.Remove(Games, (long)upload["gameId"], "id");
            return Results.NoContent();
        }));

        api.MapPost("/uploads/{uploadId}/files", async (HttpRequest request, uint uploadId) =>
        {
            var body = await Wire.Body(request) as JObject;
            return WithUpload(request, store, uploadId, (customer, upload) =>
            {
                if (body == null || string.IsNullOrWhiteSpace((string)body["fileName"]))
                    return Problem("A file needs its name");
                var file = store.Add(UploadFiles, new JObject
                {
                    ["id"] = 0,
                    ["uploadId"] = uploadId,
                    ["angleId"] = body["angleId"] ?? 0,
                    ["angleIndex"] = body["angleIndex"] ?? 0,
                    ["fileSize"] = body["fileSize"] ?? 0,
                    ["fileName"] = body["fileName"],
                    ["originalPath"] = body["originalPath"],
                    ["complete"] = false,
                    ["percent"] = 0,
                    ["actualSize"] = 0,
                    ["bitrate"] = 0,
                    ["lastUpdated"] = DateTime.UtcNow,
                }, "id");
                lock (store.Gate)
                    upload["angles"] = AngleNames(store, customer, uploadId);
                return Wire.Json(file);
            });
        });

        api.MapGet("/uploads/{uploadId}/files", (HttpRequest request, uint uploadId) => WithUpload(request, store, uploadId, (customer, upload) =>
            Wire.Json(new JArray(FilesOf(store, uploadId)))));

        api.MapPatch("/uploads/{uploadId}/files/{uploadFileId}", async (HttpRequest request, uint uploadId, uint uploadFileId) =>
        {
            var body = await Wire.Body(request) as JObject;
            return WithUpload(request, store, uploadId, (customer, upload) =>
            {
                var file = store.Find(UploadFiles, uploadFileId, "id");
                if (body == null || file == null || (long)file["uploadId"] != uploadId)
                    return Results.NotFound();
                lock (store.Gate)
                {
                    file["complete"] = body["complete"] ?? file["complete"];
                    file["percent"] = body["percent"] ?? file["percent"];
                    file["actualSize"] = body["actualSize"] ?? file["actualSize"];
                    file["bitrate"] = body["bitrate"] ?? file["bitrate"];
                    file["lastUpdated"] = DateTime.UtcNow;
                }
                return Results.NoContent();
            });
        });

        // Downloads

        api.MapPost("/downloads", async (HttpRequest request) =>
        {
            var body = await Wire.Body(request) as JObject;
            return WithCustomer(request, store, customer =>
            {
                var type = (string)body?["downloadType"];
                var game = store.Find(Games, (long?)body?["gameId"] ?? 0, "id");
                if (game == null || !TypeNames.ContainsKey(type ?? ""))
                    return Problem("The download's game or type was not found");
                var uploadJobId = (long?)body["uploadJobId"];
                if (uploadJobId is > 0 && (store.Find(Uploads, uploadJobId, "id") is not { } upload || (long)upload["gameId"] != (long)game["id"]))
                    return Problem("The upload is not one of the game's");
                var download = store.Add(Downloads, new JObject
                {
                    ["id"] = 0,
                    ["customerId"] = customer["customerId"],
                    ["gameId"] = game["id"],
                    ["uploadJobId"] = uploadJobId is > 0 ? uploadJobId : null,
                    ["type"] = type,
                    ["status"] = "scheduled",
                    ["startDate"] = DateTime.UtcNow,
                    ["endDate"] = null,
                    ["typeName"] = TypeNames[type],
                    ["leagueName"] = LeagueName(store, (long)game["leagueId"]),
                    ["gameName"] = game["name"],
                    ["gameDate"] = game["date"],
                    ["profile"] = body["profile"],
                    ["destination"] = null,
                    ["bitrate"] = 0,
                    ["angles"] = uploadJobId is > 0 ? store.Find(Uploads, uploadJobId, "id")?["angles"] : null,
                    ["isVideo"] = type != "gameData",
                }, "id");
                return Wire.Json(download);
            });
        });

        api.MapGet("/downloads", (HttpRequest request) => WithCustomer(request, store, customer =>
            Wire.Json(new JArray(store.Where(Downloads, d => (long)d["customerId"] == (long)customer["customerId"])))));

        api.MapGet("/downloads/{downloadId}", (HttpRequest request, uint downloadId) => WithDownload(request, store, downloadId, (customer, download) =>
            Wire.Json(download)));

        api.MapGet("/downloads/{downloadId}/files", (HttpRequest request, uint downloadId) => WithDownload(request, store, downloadId, (customer, download) =>
        {
            var root = $"{request.Scheme}://{request.Host}";
            var files = new JArray();
            if ((string)download["type"] == "gameVideoFull")
            {
                var game = store.Find(Games, (long)download["gameId"], "id");
                if (VideoClips.Source(data, game) != null)
                    // The clip's size is what the program's transmux makes of it: it measures it itself.
                    files.Add(new JObject
                    {
                        ["url"] = $"{root}/clip/{game["videoAssetId"]}/{download["profile"] ?? "high"}.mp4",
                        ["fileSize"] = null,
                        ["fileName"] = $"{SafeName((string)game["name"])} ({download["profile"] ?? "high"}).mp4",
                    });
            }
            else if (SourceUpload(store, download) is { } upload && (bool)upload["isComplete"])
            {
                foreach (var file in FilesOf(store, (long)upload["id"]))
                    if (FileBytes(store, data, file) is { } path)
                        files.Add(new JObject
                        {
                            ["url"] = $"{root}/videoexpress/files/{file["id"]}/{Uri.EscapeDataString((string)file["fileName"])}",
                            ["fileSize"] = new FileInfo(path).Length,
                            ["fileName"] = file["fileName"],
                        });
            }
            return Wire.Json(files);
        }));

        api.MapPatch("/downloads/{downloadId}", async (HttpRequest request, uint downloadId) =>
        {
            var body = await Wire.Body(request) as JObject;
            return WithDownload(request, store, downloadId, (customer, download) =>
            {
                if (body == null)
                    return Results.BadRequest();
                lock (store.Gate)
                {
                    download["bitrate"] = body["bitrate"] ?? download["bitrate"];
                    if ((bool?)body["jobSuccess"] == true)
                    {
                        download["status"] = "complete";
                        download["endDate"] = DateTime.UtcNow;
                    }
                    else if ((string)download["status"] == "scheduled" && (long?)body["jobProgressPercent"] > 0)
                        download["status"] = "loading";
                }
                return Results.NoContent();
            });
        });

        api.MapPost("/downloads/{downloadId}/update-status", (HttpRequest request, uint downloadId) => WithDownload(request, store, downloadId, (customer, download) =>
        {
            var reply = new JObject { ["downloadJobId"] = download["id"], ["gameVideoStatus"] = null, ["uploadJobId"] = null, ["destination"] = null };
            if ((string)download["type"] == "gameVideoFull")
                reply["gameVideoStatus"] = VideoClips.Source(data, store.Find(Games, (long)download["gameId"], "id")) != null ? "done" : "scheduled";
            else if (SourceUpload(store, download) is { } upload && (bool)upload["isComplete"])
            {
                reply["uploadJobId"] = upload["id"];
                reply["destination"] = upload["destination"];
            }
            lock (store.Gate)
                download["destination"] = reply["destination"];
            return Wire.Json(reply);
        }));

        api.MapDelete("/downloads/{downloadId}", (HttpRequest request, uint downloadId) => WithDownload(request, store, downloadId, (customer, download) =>
        {
            store.Remove(Downloads, downloadId, "id");
            return Results.NoContent();
        }));

        // Film exchange

        api.MapPost("/film-exchange/invite", async (HttpRequest request) =>
        {
            var body = await Wire.Body(request) as JObject;
            return WithCustomer(request, store, customer =>
            {
                if (string.IsNullOrWhiteSpace((string)body?["toName"]) || !((string)body["toEmail"] ?? "").Contains('@'))
                    return Problem("An invite needs the opponent's name and e-mail");
                var gameIds = body["gameIds"] as JArray ?? new JArray();
                if (gameIds.Any(id => store.Find(Games, (long)id, "id") == null))
                    return Problem("A game of the invite was not found");
                var invite = store.Add(Invites, new JObject
                {
                    ["id"] = 0,
                    ["fromCustomerId"] = customer["customerId"],
                    ["created"] = DateTime.UtcNow,
                    ["activatedDate"] = null,
                    ["expiration"] = DateTime.UtcNow.AddDays(30),
                    ["activated"] = false,
                    ["createdCustomer"] = null,
                    ["toName"] = body["toName"],
                    ["toEmail"] = body["toEmail"],
                    ["sportId"] = body["sportId"],
                    ["gameIds"] = gameIds,
                    ["isGameVideo"] = body["isGameVideo"] ?? false,
                }, "id");
                invite["accessCode"] = $"FX{(long)invite["id"]:D4}{Random.Shared.Next(1000, 9999)}";
                return Wire.Json(InviteReply(invite));
            });
        });

        api.MapPost("/film-exchange/link", async (HttpRequest request) =>
        {
            var body = await Wire.Body(request) as JObject;
            return WithCustomer(request, store, customer =>
            {
                var invite = OpenInvite(store, (string)body?["accessCode"]);
                if (invite == null)
                    return Problem("The access code is not one of an open invite");
                lock (store.Gate)
                {
                    var invites = customer["filmExchangeInvites"] as JArray ?? (JArray)(customer["filmExchangeInvites"] = new JArray());
                    if (!invites.Any(i => (long)i == (long)invite["id"]))
                        invites.Add(invite["id"]);
                    invite["linkedCustomerId"] = customer["customerId"];
                }
                return Results.NoContent();
            });
        });

        api.MapPost("/film-exchange/activate/account", async (HttpRequest request) =>
        {
            var body = await Wire.Body(request) as JObject;
            var invite = OpenInvite(store, (string)body?["accessCode"]);
            if (invite == null)
                return Problem("The access code is not one of an open invite");
            var teamId = (long?)body["teamId"] ?? 0;
            var league = InviteLeagues(store, invite).FirstOrDefault(l => InviteTeams(store, invite, (long)l["leagueId"]).Any(t => (long)t["id"] == teamId));
            if (league == null)
                return Problem("The team is not one the invite can be activated for");
            if (string.IsNullOrWhiteSpace((string)body["firstName"]) || string.IsNullOrWhiteSpace((string)body["lastName"]) || !((string)body["email"] ?? "").Contains('@'))
                return Problem("The account needs a first and last name and an e-mail");
            if (store.Where(Customers, c => string.Equals((string)c["customerEMail"], (string)body["email"], StringComparison.OrdinalIgnoreCase)).Any())
                return Problem("An account with this e-mail already exists");
            var from = store.Find(Customers, (long)invite["fromCustomerId"], "customerId");
            // The account's user of the identity server, who signs in with the account's e-mail.
            var user = store.Add("users", new JObject
            {
                ["Id"] = null, ["Username"] = body["email"], ["First"] = body["firstName"], ["Last"] = body["lastName"],
                ["Type"] = "Standard", ["Admin"] = false, ["Created"] = DateTime.UtcNow, ["Scope"] = new JArray(),
            });
            var account = store.Add(Customers, new JObject
            {
                ["userId"] = user["Id"],
                ["customerId"] = store.All(Customers).Max(c => (long)c["customerId"]) + 1,
                ["customerTeamId"] = teamId,
                ["customerLeagueId"] = league["leagueId"],
                ["customerEMail"] = body["email"],
                ["sportId"] = invite["sportId"] ?? from?["sportId"],
                ["isExternalCustomer"] = true,
                ["filmExchangeAllGames"] = false,
                ["filmExchangeDownload"] = true,
                ["filmExchangeInvites"] = new JArray(invite["id"]),
                ["scopes"] = new JArray(),
                ["sports"] = new JArray(invite["sportId"] ?? from?["sportId"]),
                ["angles"] = new JArray(),
                ["firstName"] = body["firstName"],
                ["lastName"] = body["lastName"],
                ["title"] = body["title"],
                ["phone"] = body["phone"],
            }, "customerId");
            lock (store.Gate)
            {
                invite["activated"] = true;
                invite["activatedDate"] = DateTime.UtcNow;
                invite["createdCustomer"] = new JObject { ["id"] = account["customerId"], ["teamId"] = teamId, ["firstName"] = body["firstName"], ["lastName"] = body["lastName"] };
            }
            return Results.NoContent();
        });

        api.MapGet("/film-exchange/activate/invite", (string accessCode) =>
            store.Where(Invites, i => (string)i["accessCode"] == accessCode).FirstOrDefault() is { } invite
                ? Wire.Json(InviteReply(invite))
                : Results.NotFound());

        api.MapGet("/film-exchange/activate/leagues", (string accessCode) =>
            OpenInvite(store, accessCode) is { } invite ? Wire.Json(new JArray(InviteLeagues(store, invite))) : Results.NotFound());

        api.MapGet("/film-exchange/activate/teams", (string accessCode, uint leagueId) =>
        {
            var invite = OpenInvite(store, accessCode);
            if (invite == null || !InviteLeagues(store, invite).Any(l => (long)l["leagueId"] == leagueId))
                return Results.NotFound();
            return Wire.Json(new JArray(InviteTeams(store, invite, leagueId).Select(t => TeamRef(store, (long)t["id"]))));
        });

        // The files of a download, read with ranges as the program's chunked download asks.
        app.MapGet("/videoexpress/files/{uploadFileId}/{fileName}", (uint uploadFileId, string fileName) =>
        {
            var file = store.Find(UploadFiles, uploadFileId, "id");
            var path = file == null ? null : FileBytes(store, data, file);
            return path == null ? Results.NotFound() : Results.File(path, "application/octet-stream", enableRangeProcessing: true);
        });

        VideoClips.Map(app, store, data, Games);
    }

    private static IResult WithCustomer(HttpRequest request, Store store, Func<JObject, IResult> reply)
    {
        var userId = Wire.UserId(request);
        var customer = userId == null ? null : store.Where(Customers, c => (string)c["userId"] == userId).FirstOrDefault();
        return customer == null ? Results.Unauthorized() : reply(customer);
    }

    private static IResult WithUpload(HttpRequest request, Store store, uint uploadId, Func<JObject, JObject, IResult> reply) =>
        WithCustomer(request, store, customer =>
            store.Find(Uploads, uploadId, "id") is { } upload && (long)upload["customerId"] == (long)customer["customerId"]
                ? reply(customer, upload)
                : Results.NotFound());

    private static IResult WithDownload(HttpRequest request, Store store, uint downloadId, Func<JObject, JObject, IResult> reply) =>
        WithCustomer(request, store, customer =>
            store.Find(Downloads, downloadId, "id") is { } download && (long)download["customerId"] == (long)customer["customerId"]
                ? reply(customer, download)
                : Results.NotFound());

    /// <summary>A 400 with problem details, whose detail the program shows.</summary>
    private static IResult Problem(string detail) => Results.Problem(detail, statusCode: 400);

    private static List<JObject> TeamsOf(Store store, long leagueId, long? seasonId) =>
        store.Where(Teams, t => t["seasons"]?.Any(s => (long)s["leagueId"] == leagueId && (seasonId == null || (long)s["seasonId"] == seasonId)) == true).ToList();

    private static List<JObject> GamesOf(Store store, long leagueId, long seasonId, long teamId) =>
        store.Where(Games, g => (bool?)g["nonGame"] != true && (long)g["leagueId"] == leagueId && (long?)g["seasonId"] == seasonId
                                && ((long)g["teamA"] == teamId || (long)g["teamB"] == teamId)).ToList();

    private static List<JObject> UploadsOf(Store store, long gameId) => store.Where(Uploads, u => (long)u["gameId"] == gameId).ToList();

    private static List<JObject> FilesOf(Store store, long uploadId) => store.Where(UploadFiles, f => (long)f["uploadId"] == uploadId).ToList();

    private static bool IsData(JObject upload) => (string)upload["uploadType"] is "boxScoreOrPlayByPlay" or "roster";

    private static bool HasVideo(Store store, string data, JObject game) =>
        VideoClips.Source(data, game) != null || UploadsOf(store, (long)game["id"]).Any(u => (string)u["uploadType"] == "game" && (bool)u["isComplete"]);

    private static long UploaderTeam(Store store, JObject upload) =>
        (long?)store.Find(Customers, (long)upload["customerId"], "customerId")?["customerTeamId"] ?? 0;

    private static JObject TeamRef(Store store, long teamId)
    {
        var team = store.Find(Teams, teamId, "id");
        return new JObject { ["id"] = teamId, ["name"] = team?["name"], ["abbr"] = team?["abbr"], ["abbrShortName"] = team?["abbrShortName"] };
    }

    private static string LeagueName(Store store, long leagueId) =>
        (string)store.Where(Seasons, s => (long)s["leagueId"] == leagueId).FirstOrDefault()?["leagueName"];

    private static string AngleNames(Store store, JObject customer, long uploadId) =>
        string.Join(", ", FilesOf(store, uploadId).Select(f => (long)f["angleId"]).Distinct()
            .Select(id => (string)customer["angles"]?.FirstOrDefault(a => (long)a["id"] == id)?["name"]).Where(n => n != null));

    /// <summary>The upload as the API answers it: its upload service session is the one made for it.</summary>
    private static JObject UploadReply(Store store, JObject upload)
    {
        lock (store.Gate)
        {
            var reply = (JObject)upload.DeepClone();
            if (string.IsNullOrEmpty((string)reply["uploadId"]))
                reply["uploadId"] = UploadRoutes.SessionOf(store, (long)upload["id"]);
            return reply;
        }
    }

    /// <summary>The upload a download's files come from: the one it names, else the game's latest complete one of its kind.</summary>
    private static JObject SourceUpload(Store store, JObject download)
    {
        if ((long?)download["uploadJobId"] is > 0)
            return store.Find(Uploads, (long)download["uploadJobId"], "id");
        var kinds = (string)download["type"] switch
        {
            "gameData" => new[] { "boxScoreOrPlayByPlay", "roster" },
            "nonGame" => new[] { "nonGame" },
            _ => new[] { "game" },
        };
        return UploadsOf(store, (long)download["gameId"]).Where(u => kinds.Contains((string)u["uploadType"]) && (bool)u["isComplete"]).LastOrDefault();
    }

    /// <summary>Where an upload file's bytes lie: a stored file of the data, or what the program sent to the upload service.</summary>
    private static string FileBytes(Store store, string data, JObject file)
    {
        if ((string)file["storedFile"] is { } stored)
            return File.Exists(Path.Combine(data, stored)) ? Path.Combine(data, stored) : null;
        return UploadRoutes.FinishedFile(store, (long)file["uploadId"], $"{file["uploadId"]}/{file["id"]}");
    }

    /// <summary>The invite of the access code, while it is neither activated nor expired.</summary>
    private static JObject OpenInvite(Store store, string accessCode) =>
        string.IsNullOrEmpty(accessCode)
            ? null
            : store.Where(Invites, i => (string)i["accessCode"] == accessCode && !(bool)i["activated"] && !((DateTime?)i["expiration"] <= DateTime.UtcNow)).FirstOrDefault();

    /// <summary>The leagues of the invite's games (of the sender's league where it has none).</summary>
    private static List<JObject> InviteLeagues(Store store, JObject invite)
    {
        var leagueIds = invite["gameIds"]?.Select(id => (long?)store.Find(Games, (long)id, "id")?["leagueId"]).Where(l => l != null).Select(l => l.Value).ToList() ?? new();
        if (leagueIds.Count == 0 && store.Find(Customers, (long)invite["fromCustomerId"], "customerId") is { } from)
            leagueIds.Add((long)from["customerLeagueId"]);
        return leagueIds.Distinct().Select(id => store.Where(Seasons, s => (long)s["leagueId"] == id).FirstOrDefault())
            .Where(s => s != null)
            .Select(s => new JObject { ["leagueId"] = s["leagueId"], ["sportTypeId"] = s["sportTypeId"], ["leagueName"] = s["leagueName"] }).ToList();
    }

    /// <summary>The teams of a league an invite's account can be made for: an opponent's, not the sender's.</summary>
    private static IEnumerable<JObject> InviteTeams(Store store, JObject invite, long leagueId)
    {
        var from = store.Find(Customers, (long)invite["fromCustomerId"], "customerId");
        return TeamsOf(store, leagueId, null).Where(t => (long)t["id"] != (long?)from?["customerTeamId"]);
    }

    private static JObject InviteReply(JObject invite) => new()
    {
        ["id"] = invite["id"],
        ["fromCustomerId"] = invite["fromCustomerId"],
        ["created"] = invite["created"],
        ["activatedDate"] = invite["activatedDate"],
        ["expiration"] = invite["expiration"],
        ["activated"] = invite["activated"],
        ["createdCustomer"] = invite["createdCustomer"],
    };

    private static string SafeName(string name) => string.Concat(name.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
}
