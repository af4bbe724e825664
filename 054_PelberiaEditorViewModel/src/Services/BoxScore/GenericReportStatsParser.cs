/*
 * Builds box-score report stats from a map of clips to their tags, grouping stats into rows keyed
 * by player and team, then into teams. On first use, the tag hierarchies are loaded once and
 * cached together with the player and team hierarchy id sets. ParseReportStats walks each clip's
 * tags and finds or creates rows through GetPlayerStat and GetTeamOnlyStats, which share one list
 * per call. Each tag is added to every stat of a row whose IncludesTag accepts it. CreateEditStats
 * then groups the rows into teams and orders them away, home, then unknown; subclasses supply the
 * per-row stat set through CreateRowStats.
 */
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Services;
using Pelberia.Editor.ViewModel.Services.BoxScore;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using System.Collections.Generic;
using System.Linq;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;

namespace Pelberia.Editor.ViewModel.Services.BoxScore
{
    internal abstract partial class GenericReportStatsParser : ISportReportStatsParser
    {
        /// <summary>
        /// Sort keys for CreateEditStats: away team first, home team second, any other team
        /// (including the no-team group) last.
        /// </summary>
        private const int AwayTeamOrder = 1;
        private const int HomeTeamOrder = 2;
        private const int UnknownTeamOrder = 3;

        private readonly ITagHierarchyRepository _tagHierarchyRepository;
        /// <summary>
        /// Stays null until TryInitHierarchies runs; that null check is its guard, so the
        /// repository is read only once per instance.
        /// </summary>
        protected TagHierarchy[] _allHierarchies;

        private System.Collections.Generic.HashSet<string> _playerHierarchyIds;
        private System.Collections.Generic.HashSet<string> _teamHierarchyIds;

        public abstract string SportId { get; }

        protected virtual bool HasTeamOnlyRow { get; } = true;
        public GenericReportStatsParser(ITagHierarchyRepository tagHierarchyRepository)
        {
            _tagHierarchyRepository = tagHierarchyRepository;
        }

        protected abstract ReportStat[] CreateRowStats();
        protected virtual bool AllowDummyPlayer => false;
        protected virtual bool FilterOutUserTags { get; }

        /// <summary>
        /// Must run before GetPlayerTags or GetTeamTags, because both filter on the id sets filled
        /// here.
        /// </summary>
        protected virtual void TryInitHierarchies()
        {
            if (_allHierarchies != null)
            {
                return;
            }

            _allHierarchies = _tagHierarchyRepository.Get().ToArray();
            _playerHierarchyIds = GetPlayerHierarchyIds();
            _teamHierarchyIds = GetTeamHierarchyIds();
        }

        public ReportStats ParseReportStats(Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags)
        {
            TryInitHierarchies();

            var playerRowStats = new List<PlayerReportRowStats>();
            var teamOnlyRowStats = new List<TeamOnlyReportRowStats>();
            var gameIds = new HashSet<uint>();
            var games = new List<GameRef>();

            foreach (var availableClip in availableClipsAndTheirTags.Keys)
            {
                var game = availableClip.CustomerClip?.Game;
                var availableTags = availableClipsAndTheirTags[availableClip];

                if (game != null)
                {
                    // HashSet.Add returns false for an Iid already seen, so each game is listed
                    // once even when several clips share it.
                    if (gameIds.Add(game.Iid))
                    {
                        games.Add(game);
                    }
                }

                // player and team tags are in the same hierarchy, so iterate only once
                foreach (var sportEventTag in availableTags.GetSportEventTags())
                {
                    // Sport event tags without player text are skipped; a tag with player text
                    // credits only that player's row, under the tag's own team text.
                    if (sportEventTag.PlayerTagText != null)
                    {
                        // player tags found
                        foreach (var stat in GetPlayerStat(sportEventTag.PlayerTagText, sportEventTag.TeamTagText, playerRowStats).Stats)
                        {
                            if (stat.IncludesTag(sportEventTag))
                            {
                                stat.AddTag(sportEventTag);
                            }
                        }
                    }
                }

                var notSportEvents = availableTags.GetNonSportEventTags().ToList();
                var playerTags = GetPlayerTags(notSportEvents);
                var playerTagTexts = playerTags.Select(t => t.Text).Distinct().ToList();
                var teamTags = GetTeamTags(notSportEvents);
                var teamTagTexts = teamTags.Select(t => t.Text).Distinct().ToList();
                // Enumerable.Except also drops repeated elements, so equal tags on one clip are
                // added only once per row.
                var nonPlayerOrTeamTags = notSportEvents.Except(playerTags).Except(teamTags).ToList();
                if (FilterOutUserTags)
                {
                    nonPlayerOrTeamTags = nonPlayerOrTeamTags.Where(t => !t.IsUserTag).ToList();
                }

                // A null team stands in when the clip has no team tag, so its players still get
                // rows; these end up in the no-team group in CreateEditStats.
                if (teamTagTexts.Count == 0)
                {
                    teamTagTexts.Add(null);
                }

                var isDummyPlayerForAvailableClip = false;
                // When allowed and the clip names no player, an empty-text dummy player collects
                // the clip's other tags instead of losing them.
                if (AllowDummyPlayer && playerTagTexts.Count == 0)
                {
                    playerTagTexts.Add(string.Empty);
                    isDummyPlayerForAvailableClip = true;
                }

                // Every player is paired with every team on the clip: players A and B with teams X
                // and Y give four rows, (A,X), (A,Y), (B,X) and (B,Y), each receiving the same
                // tags.
                foreach (var playerTagText in playerTagTexts)
                {
                    // a player must belong to a team
                    foreach (var teamTagText in teamTagTexts)
                    {
                        var playerStat = GetPlayerStat(playerTagText, teamTagText, playerRowStats);
                        // Set on each pass, so a row reused across clips carries the flag of the
                        // last clip that reached it.
                        playerStat.IsDummyPlayer = isDummyPlayerForAvailableClip;

                        foreach (var tag in nonPlayerOrTeamTags)
                        {
                            foreach (var stat in playerStat.Stats)
                            {
                                if (stat.IncludesTag(tag))
                                {
                                    stat.AddTag(tag);
                                }
                            }
                        }
                    }
                }

                // Team-only rows collect a clip's tags only when the clip has no player tags; this
                // tests the real player tags, so a dummy player does not stop it.
                if (HasTeamOnlyRow && playerTags.Count == 0)
                {
                    foreach (var teamTagText in teamTagTexts)
                    {
                        // for now, collect stats about a team on its own
                        var teamOnlyStats = GetTeamOnlyStats(teamTagText, teamOnlyRowStats);
                        foreach (var tag in nonPlayerOrTeamTags)
                        {
                            foreach (var stat in teamOnlyStats.Stats)
                            {
                                if (stat.IncludesTag(tag))
                                {
                                    stat.AddTag(tag);
                                }
                            }
                        }
                    }
                }
            }

            return CreateEditStats(playerRowStats, teamOnlyRowStats, games);
        }

        private ReportStats CreateEditStats(List<PlayerReportRowStats> allPlayersStats, List<TeamOnlyReportRowStats> existingTeamOnlyStats, List<GameRef> games)
        {
            // Away and home names are known only when all clips come from exactly one game;
            // otherwise no team can match them by name and the named teams keep UnknownTeamOrder.
            var awayTeam = games.Count() == 1 ? games[0].AwayTeam?.FullName : "";
            var homeTeam = games.Count() == 1 ? games[0].HomeTeam?.FullName : "";

            var stats = new ReportStats();
            // Team names come from both player rows and team-only rows, so a team seen only
            // without players still gets an entry; null names are handled below.
            foreach (var team in allPlayersStats.OfType<ReportRowStats>().Concat(existingTeamOnlyStats).Select(s => s.TeamName).Where(tn => tn != null).Distinct())
            {
                var sortOrder = team == awayTeam ? AwayTeamOrder : (team == homeTeam ? HomeTeamOrder : UnknownTeamOrder);

                stats.Teams.Add(new ReportTeamStats(team, sortOrder,
                    allPlayersStats.Where(ps => ps.TeamName == team).ToArray(),
                    CreateNewTotalPlayerStat(team),
                    HasTeamOnlyRow ? GetTeamOnlyStats(team, existingTeamOnlyStats) : null));
            }

            // Players with no team form their own group, sorted last, with a total row but no
            // team-only row.
            if (allPlayersStats.Any(ps => ps.TeamName == null))
            {
                stats.Teams.Add(new ReportTeamStats(null, UnknownTeamOrder,
                    allPlayersStats.Where(ps => ps.TeamName == null).ToArray(),
                    CreateNewTotalPlayerStat(null)));
            }

            return stats;
        }

        private TotalReportRowStats CreateNewTotalPlayerStat(string teamName)
        {
            // Each total row gets a fresh stat set, so it never shares stat objects with player
            // rows.
            return new TotalReportRowStats(teamName, CreateRowStats());
        }

        /// <summary>
        /// Find-or-create by linear search on team name; a null name matches an existing null-named
        /// row, and new rows are appended to the caller's list.
        /// </summary>
        private TeamOnlyReportRowStats GetTeamOnlyStats(string teamName, List<TeamOnlyReportRowStats> existingTeamOnlyStatRows)
        {
            var ps = existingTeamOnlyStatRows.FirstOrDefault(s => s.TeamName == teamName);
            if (ps == null)
            {
                ps = new TeamOnlyReportRowStats(teamName, CreateRowStats());
                existingTeamOnlyStatRows.Add(ps);
            }

            return ps;
        }

        /// <summary>
        /// Rows are keyed by the pair of player and team, so the same player under two teams gets
        /// two rows.
        /// </summary>
        private PlayerReportRowStats GetPlayerStat(string playerName, string teamName, List<PlayerReportRowStats> existingPlayerStatRows)
        {
            var ps = existingPlayerStatRows.FirstOrDefault(s => s.PlayerName == playerName && s.TeamName == teamName);
            if (ps == null)
            {
                ps = new PlayerReportRowStats(playerName, teamName, CreateRowStats());
                existingPlayerStatRows.Add(ps);
            }

            return ps;
        }

        private List<EventTag> GetPlayerTags(IEnumerable<EventTag> tags)
        {
            return tags.InHierarchy(_playerHierarchyIds).ToList();
        }

        private List<EventTag> GetTeamTags(IEnumerable<EventTag> tags)
        {
            return tags.InHierarchy(_teamHierarchyIds).ToList();
        }
    }
}
