/*
 * Turns the editor web service's playlist into editor model objects. GetPlaylistAsync checks the
 * request URL, then on a pool thread fetches an access token, starts an EditorApiClient request
 * and waits until the client signals success or error or the caller cancels. AdoptPlaylist turns
 * each possession into a CustomerClip, and AdoptSource gives it a "Clips" video angle. For
 * full-game edits with segments, a "Broadcast" angle built from the matching segments comes first.
 * CreateEdit and ReportVideoSeen are separate helpers that share the endpoints and the token
 * factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Client.Editor.Api.Data;
using LanvaLix;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using VideoSource = LanvaLix.Assets.VideoSource;


namespace Pelberia.Client.Editor.Api
{
    public class WebApiBridge
    {
        /// <summary>
        /// The request parameters for GetPlaylistAsync. IsFullGame is derived from EditType and is
        /// what the service receives as isFullGame. The descriptor is also attached to the
        /// IntegrationException raised for a bad URL.
        /// </summary>
        [Serializable]
        public class PlaylistDescriptor
        {
            public EditType EditType { get; set; }
            public int ClipMax { get; set; }
            public uint Profile { get; set; }
            public bool IsFullGame => EditType == EditType.FullGameEditType;
            public string Url { get; set; }
            public string PlayerId { get; set; }
            public bool IncludePlayByPlays { get; set; }
        }


        /// <summary>
        /// This is awaited once per request, so each playlist fetch or report asks for a token
        /// again rather than reusing one.
        /// </summary>
        private readonly Func<Task<string>> _accessToken;
        private readonly string _dataApiUri;
        private readonly string _editorApiUri;


        public WebApiBridge(Func<Task<string>> accessToken, string dataApiUri = "http://10.3.0.207", string editorApiUri = "/EditorAPI/EditorAPI.asmx")
        {
            // A null token factory is rejected here, so later calls can invoke it without
            // checking.
            _accessToken = accessToken ?? throw new ArgumentNullException(nameof(accessToken));
            _dataApiUri = dataApiUri;
            _editorApiUri = editorApiUri;
        }

        /// <summary>
        /// Builds an edit in memory only and sends nothing. It always uses the basketball sport
        /// reference, and stores a player id only when one is given.
        /// </summary>
        public CustomerEdit CreateEdit(string title, string playerId)
        {
            var rawEdit = new CustomerEdit
            {
                Title = title,
                Extended = new Dictionary<string, object>(),
                Sport = new DocumentRef
                {
                    Id = "570aaedc46c5d11de0f8c0bc",
                    Iid = EditorApiClient.BasketballSportTypeID
                }
            };

            // Both an empty id and "0" mean no player, so no "playerID" entry is added.
            if (!string.IsNullOrEmpty(playerId) && playerId != 0.ToString())
            {
                rawEdit.Extended["playerID"] = playerId;
            }

            return rawEdit;
        }


        public Task<IEnumerable<EditorClip>> GetPlaylistAsync(PlaylistDescriptor args, CancellationToken token = default(CancellationToken))
        {
            // A null URL or an empty iClipID throws this synchronously from GetPlaylistAsync
            // itself, before any Task exists, so callers see it at the call rather than on await.
            var integrationException = new IntegrationException(IntegrationException.SystemType.TeamSite, "Playlist is currently not available. Please try again later.", args);

            var url = args.Url;
            if (url == null) throw integrationException;


            // The whole string is parsed as parameters once any leading '?' is removed. For
            // "?a=1&b=x=y;a=2&c" the pieces are "a=1", "b=x=y", "a=2" and "c". Extra '=' are
            // joined back, giving "x=y"; a missing value becomes "". Repeated keys are joined with
            // commas, so the result is a="1,2", b="x=y", c="".
            var parameters = url
              .TrimStart('?')
              .Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
              .Select(parameter => parameter.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
              .GroupBy(
                  parts => parts[0],
                  parts => parts.Length > 2 ? string.Join("=", parts, 1, parts.Length - 1) : (parts.Length > 1 ? parts[1] : "")
              )
              .ToDictionary(
                  grouping => grouping.Key,
                  grouping => string.Join(",", grouping)
              );

            // iClipID is only checked when it is present. "iClipID=" yields an empty value and is
            // rejected; a URL without the key passes.
            if (parameters.ContainsKey("iClipID") && string.IsNullOrEmpty(parameters["iClipID"]))
                throw integrationException;


            // The work runs on a pool thread because the wait below blocks a thread until the
            // service answers.
            return Task.Run(async () =>
            {
                IEnumerable<tblPossessions> lPossessions = null;
                IEnumerable<tblPossessionSegment> lSegments = null;
                Exception exception = null;

                // The event is disposed when this lambda ends. The handlers catch
                // ObjectDisposedException because a response can still arrive after cancellation
                // has ended the wait.
                using var doneEvent = new ManualResetEvent(false);
                var webapi = new EditorApiClient(_dataApiUri, _editorApiUri);
                // Both handlers are attached before the request starts, so a fast reply cannot be
                // missed. Each one stores its outcome before it signals.
                webapi.GetPlaylistFromURL2Complete += (possessions, segments) => { lPossessions = possessions; lSegments = segments; try { doneEvent.Set(); } catch (ObjectDisposedException) { } };
                webapi.GetPlaylistFromURL2Error += err => { exception = CreateAPIException(err); try { doneEvent.Set(); } catch (ObjectDisposedException) { } };

                // Cancellation is checked before the token is fetched, so a request cancelled
                // early never reaches the service.
                token.ThrowIfCancellationRequested();

                var accessToken = await _accessToken();
                webapi.GetPlaylistFromURL2(accessToken, args.Url, args.Profile, args.ClipMax, args.IsFullGame);
                // This returns as soon as either the caller cancels or one of the client events
                // has fired.
                WaitHandle.WaitAny(new WaitHandle[] { token.WaitHandle, doneEvent });

                // Cancellation wins even if a result arrived at the same moment. Otherwise an
                // error from the service is thrown, and only then are the possessions used.
                token.ThrowIfCancellationRequested();
                if (exception != null) throw exception;

                // Both AdoptPlaylist and the Select are deferred, so clips are built when the
                // caller enumerates the result, not inside this task. Conversion errors surface at
                // that point, and each enumeration builds new objects.
                var playlist = AdoptPlaylist(args.EditType, lPossessions, args.Profile, args.IncludePlayByPlays);
                return playlist.Select(t => new EditorClip
                {
                    CustomerClip = t.Item2,
                    Angles = AdoptSource(args.EditType, t.Item1, lSegments).ToList(),
                    Tags = new List<EventTag>()
                });
            });
        }

        public async Task ReportVideoSeen(uint? eventId, uint userId, uint? videoId, string appName)
        {
            // This completes once the report has been started, not when the server answers. The
            // hyper asset id is always sent empty.
            var accessToken = await _accessToken();
            var client = new EditorApiClient(_dataApiUri, _editorApiUri);
            client.ReportVideoWatched(accessToken, eventId, userId, videoId, null, appName);
        }

        /// <summary>
        /// Code 1 comes either from a transport failure or from a payload status of 1, and both
        /// become ServerErrorException. Any other code becomes a plain Exception that includes the
        /// number.
        /// </summary>
        private Exception CreateAPIException(int errorCode)
        {
            return errorCode == 1
              ? new ServerErrorException("Functionality is not available", "GetPlaylistAsync")
              : new Exception($"Service failed to respond. Unexpected error ({errorCode})");
        }

        /// <summary>
        /// Each clip stays paired with its source possession so that AdoptSource can read the raw
        /// video fields later.
        /// </summary>
        private IEnumerable<Tuple<tblPossessions, CustomerClip>> AdoptPlaylist(EditType editType, IEnumerable<tblPossessions> playlist, uint videoProfile, bool includePlayByPlays)
        {
            return playlist.Select(p =>
            {
                // The clock is DateTime.MaxValue when absent and becomes 0. Otherwise it is the
                // seconds of its time of day, so 00:05:30 gives 330. Player names are trimmed, and
                // "Name" becomes " " when both parts are null. A team whose id string is empty is
                // left null. Other id strings pass through Convert.ToUInt32, which throws on
                // non-numeric text.
                var c = new CustomerClip
                {
                    Title = p.strClipTitle,
                    Comments = p.strClipEditComments,
                    Order = p.iOrderNo,
                    SlideID = p.iImageAssetID,
                    Updated = p.dtClipLastUpdated,
                    Added = p.dtClipAdded,
                    ImageType = p.strImgType,
                    Event = new SportEventRef
                    {
                        Iid = Convert.ToUInt32(p.iPossessionEventID),
                        Type = "PossessionEntity",
                        Sport = new DocumentRef
                        {
                            Id = "570aaedc46c5d11de0f8c0bc",
                            Iid = EditorApiClient.BasketballSportTypeID
                        }
                    },
                    EventData = new Dictionary<string, object>
                    {
                        { "isHome", p.bHomeEvent },
                        { "descriptionData", p.arrPlayString },
                        { "description", p.strPlayString },
                        { "period", p.iGameQuarter },
                        { "clock", p.strClock != DateTime.MaxValue ? (int)p.strClock.TimeOfDay.TotalSeconds : 0 },
                        { "player", new Dictionary<string, object>
                            {
                                { "FirstName", p.strPlayerFName?.Trim() },
                                { "LastName", p.strPlayerLName?.Trim() },
                                { "Name", p.strPlayerFName?.Trim() + " " + p.strPlayerLName?.Trim() }
                            }
                        }
                    },
                    Timings = new ClipTimings
                    {
                        StartIn = p.iNumericStartTime,
                        StartOut = p.iNumericEndTime,
                        TrimIn = Convert.ToInt32(p.iTrimInTime),
                        TrimOut = Convert.ToInt32(p.iTrimOutTime)
                    },
                    GameDate = p.dtGameDate,
                    Game = new GameRef
                    {
                        Iid = Convert.ToUInt32(p.iGameID),
                        HomeTeam = string.IsNullOrEmpty(p.iTeamIDA) ? null : new TeamRef
                        {
                            Iid = Convert.ToUInt32(p.iTeamIDA),
                            Abbr = p.strHomeAbbr,
                            Name = p.strHomeShort,
                            FullName = p.strHomeName
                        },
                        AwayTeam = string.IsNullOrEmpty(p.iTeamIDB) ? null : new TeamRef
                        {
                            Iid = Convert.ToUInt32(p.iTeamIDB),
                            Abbr = p.strAwayAbbr,
                            Name = p.strAwayShort,
                            FullName = p.strAwayName
                        },
                        Date = p.dtGameDate,
                        League = new MonikerRef
                        {
                            Iid = (uint)p.iLeagueID
                        }
                    },
                    MediaSources = new List<MediaSource>()
                };

                // Play-by-play data is always attached for full-game edits, and for other edits
                // only when requested.
                if (includePlayByPlays || editType == EditType.FullGameEditType)
                {
                    c.EventData["pbp"] = AdoptPlayByPlays(p.PbPData).ToList();
                }

                // Only profile 2 is marked as standard quality; other profiles add no
                // "videoQuality" entry.
                if (videoProfile == EditorApiClient.StandardQualityVideoProfile)
                {
                    c.EventData["videoQuality"] = "standard";
                }

                return new Tuple<tblPossessions, CustomerClip>(p, c);
            });
        }


        /// <summary>
        /// An iterator, so angles are built on enumeration. A full-game edit with segments yields
        /// "Broadcast" first and then "Clips". Every other case, including a full-game edit whose
        /// segments are null, yields only "Clips".
        /// </summary>
        private IEnumerable<VideoAngle> AdoptSource(EditType editType, tblPossessions possession, IEnumerable<tblPossessionSegment> segments)
        {
            if (editType == EditType.FullGameEditType && segments != null)
            {
                // Segments are matched on event id. If none match, the Broadcast angle is still
                // returned, with no sources.
                yield return AdoptVideoSegmentSource(possession, segments.Where(s => s.iSegmentEventID == Convert.ToUInt32(possession.iSegmentEventID)));
                yield return AdoptVideoSource(possession);
            }
            else
            {
                yield return AdoptVideoSource(possession);
            }
        }

        private VideoAngle AdoptVideoSource(tblPossessions possession)
        {
            var rv = new List<VideoSource>();
            // Encoding system 0 means Flash and any other value Silverlight. The lowercased enum
            // name becomes the file extension, for example "123.flash".
            var sourceType = possession.iEncodingSystemID == 0 ? MediaSourceType.Flash : MediaSourceType.Silverlight;
            var startTime = Convert.ToUInt64(possession.iStartTime);
            var endTime = Convert.ToUInt64(possession.iEndTime);
            var staticTiming = new EventTiming
            {
                EventTimingType = LanvaLix.Sport.EventAssetType.EventOnly,
                DurationType = EventTimingDurationType.DurationEvent,
                StartTime = TimeSpan.FromMilliseconds(startTime),
                EndTime = TimeSpan.FromMilliseconds(endTime)
            };


            // For encodings other than 3, two files are built from two asset ids. They share one
            // timing instance, so changing it affects both. Quality is the negated profile, so
            // profile 2 gives -2.
            if (possession.iEncodingVersion != 3)
            {
                rv.Add(new MediaFile
                {
                    MediaSourceType = sourceType,
                    FileName = $"{possession.iPIAwareAssetID}.{sourceType.ToString().ToLower()}",
                    RemoteServer = TalsaFen.Urls.VideoResourcesServer,
                    EventTiming = staticTiming,
                    Game = Convert.ToUInt32(possession.iGameID),
                    Quality = new VideoQuality { Quality = -possession.iProfile },
                });
                rv.Add(new MediaFile
                {
                    MediaSourceType = sourceType,
                    FileName = $"{possession.iPIIAwareAssetID}.{sourceType.ToString().ToLower()}",
                    RemoteServer = TalsaFen.Urls.VideoResourcesServer,
                    EventTiming = staticTiming,
                    Game = Convert.ToUInt32(possession.iGameID),
                    Quality = new VideoQuality { Quality = -possession.iProfile },
                });
            }
            else
            {
                // Version 3 instead gives a hyper asset reference plus a cut file built from the
                // possession's URL. Both use the same start and end in milliseconds.
                rv.Add(new HyperAsset
                {
                    Asset = new AssetRef { AssetId = possession.strClipHyperMedia },
                    EventTimings = new List<EventTiming>
                    {
                        staticTiming
                    },
                });
                rv.Add(new DynamicCutMediaFile(possession.strClipHyperMedia, startTime, endTime, possession.strUrl));
            }

            return new VideoAngle
            {
                Angle = new BasicMonikerRef { Name = "Clips" },
                VideoSources = rv
            };
        }

        /// <summary>
        /// One source per segment. The possession's encoding version, not the segment's, picks the
        /// branch, while the Flash or Silverlight choice comes from the segment.
        /// </summary>
        private VideoAngle AdoptVideoSegmentSource(tblPossessions possession, IEnumerable<tblPossessionSegment> segments)
        {
            var rv = new List<VideoSource>();


            foreach (var segment in segments)
            {
                if (possession.iEncodingVersion != 3)
                {
                    // Segment files sit under "gameon/". Quality is the profile times 100, so
                    // profile 3 gives 300, and each file uses its segment's own timing.
                    var sourceType = segment.iEncodingSystemID == 0 ? MediaSourceType.Flash : MediaSourceType.Silverlight;
                    rv.Add(new MediaFile
                    {
                        MediaSourceType = sourceType,
                        FileName = $"gameon/{segment.iAwareAssetID}.{sourceType.ToString().ToLower()}",
                        RemoteServer = TalsaFen.Urls.VideoResourcesServer,
                        Game = Convert.ToUInt32(possession.iGameID),
                        Quality = new VideoQuality { Quality = segment.iProfile * 100 },
                        EventTiming = new EventTiming
                        {
                            StartTime = TimeSpan.FromMilliseconds(Convert.ToUInt64(segment.iStartTime)),
                            EndTime = TimeSpan.FromMilliseconds(Convert.ToUInt64(segment.iEndTime))
                        }
                    });
                }
                else
                {
                    // The cut is taken from the possession's hyper media asset, using this
                    // segment's times and URL.
                    rv.Add(new DynamicCutMediaFile(possession.strClipHyperMedia, Convert.ToUInt64(segment.iStartTime), Convert.ToUInt64(segment.iEndTime), segment.strUrl));
                }
            }

            return new VideoAngle
            {
                Angle = new BasicMonikerRef { Name = "Broadcast" },
                VideoSources = rv
            };
        }

        private IEnumerable<Dictionary<string, object>> AdoptPlayByPlays(IEnumerable<tblPlayByPlay> pbps)
        {
            // A null or empty play list gives an empty sequence, so the "pbp" entry is an empty
            // list rather than missing.
            if (pbps == null || !pbps.Any()) return Enumerable.Empty<Dictionary<string, object>>();

            return pbps.Select(pbp =>
            {
                // Only a value that converts to 1 counts as home. Positions and scores are copied
                // as they are.
                var data = new Dictionary<string, object>
                {
                    { "isHome", Convert.ToUInt32(pbp.bHome) == 1 },
                    { "isEnabled", pbp.bEnabled },
                    { "description", pbp.strString },
                    { "posX", pbp.iPosX },
                    { "posY", pbp.iPosY },
                    { "homeScore", pbp.iHomeScore },
                    { "awayScore", pbp.iAwayScore }
                };

                // A player block, with its number, is added only when the id is non-empty and not
                // "0". Otherwise the keys are absent rather than null.
                if (!string.IsNullOrEmpty(pbp.iPrimaryPlayerID) && pbp.iPrimaryPlayerID != "0")
                {
                    data["primaryPlayer"] = new Dictionary<string, object>
                    {
                        { "iid", pbp.iPrimaryPlayerID },
                        { "firstName", pbp.strPrimaryPlayerFName?.Trim() },
                        { "lastName", pbp.strPrimaryPlayerLName?.Trim() },
                        { "name", pbp.strPrimaryPlayerFName?.Trim() + " " + pbp.strPrimaryPlayerLName?.Trim() },

                    };
                    data["primaryPlayerNumber"] = pbp.iPrimaryPlayerNumber;
                }

                // The secondary player follows the same rule, so a play can have a primary player,
                // a secondary player, both, or neither.
                if (!string.IsNullOrEmpty(pbp.iSecondaryPlayerID) && pbp.iSecondaryPlayerID != "0")
                {
                    data["secondaryPlayer"] = new Dictionary<string, object>
                    {
                        { "iid", pbp.iSecondaryPlayerID },
                        { "firstName", pbp.strSecondaryPlayerFName?.Trim() },
                        { "lastName", pbp.strSecondaryPlayerLName?.Trim() },
                        { "name", pbp.strSecondaryPlayerFName?.Trim() + " " + pbp.strSecondaryPlayerLName?.Trim() }
                    };
                    data["secondaryPlayerNumber"] = pbp.iSecondaryPlayerNumber;
                }

                return data;
            });
        }
    }
}
