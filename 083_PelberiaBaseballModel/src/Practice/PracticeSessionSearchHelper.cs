/*
 * Builds an in-memory index from an array of practice sessions and answers team, player and label
 * searches against it, plus a lookup of sessions by team id. Initialize must run first. Under a
 * lock it empties and refills three collections: the team/player search items, the label items and
 * a per-team session list. The suggestion methods then filter those collections by the most
 * specific of team, season or league id that is given. They pass the matches to NormalizeResults
 * or NormalizeLabelsResults with a count limit. When nothing matches, team/player suggestions
 * return a single no-result placeholder, while label suggestions return an empty array.
 */
using Pelberia.Baseball.Model.Games;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Model.Practice {
    public sealed class PracticeSessionSearchHelper : IPracticeSessionSearchHelper {
        /// <summary>
        /// Fixed cap passed to NormalizeLabelsResults, since label suggestions take no limit from
        /// the caller.
        /// </summary>
        private const int NumberOfLabelsToReturn = 100;

        /// <summary>
        /// Taken by Initialize and GetTeamSessions.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// Player entries (team plus player) and team-only entries, all without a label, kept free
        /// of duplicates by IsSearchItemAdded.
        /// </summary>
        private readonly List<PracticeSessionSearchItem> _searchItems = new List<PracticeSessionSearchItem>();
        /// <summary>
        /// Entries that carry a label and no player, kept apart so label searches and team/player
        /// searches never see each other's entries.
        /// </summary>
        private List<PracticeSessionSearchItem> _labels = new List<PracticeSessionSearchItem>();
        /// <summary>
        /// Maps a team id to the sessions, distinct by session id, in which that team plays home or
        /// away.
        /// </summary>
        private readonly Dictionary<string, List<PracticeSession>> _teamReferences = new Dictionary<string, List<PracticeSession>>();


        #region Loading and Initializing

        /// <summary>
        /// Rebuilds the index from scratch, so a second call discards everything from the previous
        /// call; a null array throws from the foreach.
        /// </summary>
        public void Initialize(PracticeSession[] sessions) {
            lock (_lockObject) {
                _searchItems.Clear();
                _labels.Clear();
                _teamReferences.Clear();

                foreach (var session in sessions) {
                    // Both teams of every session go into the team lookup, whatever the players or
                    // session type.
                    TryAddTeam(session.HomeTeam.Team.Id, session);
                    if (session.HasAwayTeam) {
                        TryAddTeam(session.AwayTeam.Team.Id, session);
                    }

                    foreach (var player in session.Players) {
                        // A player found on either roster yields player entries, while a player on
                        // neither roster yields only team-only entries for the session's teams.
                        if (GetPlayerTeam(player, session) != null) {
                            SafeAddPlayerIfNotAdded(session, player);
                        }
                        else {
                            SafeAddTeamsIfNotAdded(session);
                        }
                    }

                    // A session without players would otherwise leave no entry, so its teams are
                    // made searchable by name.
                    if (!session.Players.Any()) {
                        SafeAddTeamsIfNotAdded(session);
                    }

                    // Training workouts always get team-only entries, even when every player
                    // already produced a player entry.
                    if (session.PracticeType == PracticeSessionType.TrainingWorkout) {
                        SafeAddTeamsIfNotAdded(session);
                    }

                    // Each label name gets one label entry per team; the same name in another
                    // session with the same season, team and type is skipped.
                    foreach (var label in session.Labels) {
                        SafeAddLabelIfNotAdded(session, label.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the player under the home team and, if there is one, the away team, not only under
        /// the team GetPlayerTeam found, so a player on the away roster also appears under the home
        /// team.
        /// </summary>
        private void SafeAddPlayerIfNotAdded(PracticeSession session, Player player) {
            if (!IsSearchItemAdded(session, session.HomeTeam.Team, player)) {
                _searchItems.Add(new PracticeSessionSearchItem(session.Season.League, session.Season, session.HomeTeam.Team, player, null, session.PracticeType));
            }

            if (session.HasAwayTeam && !IsSearchItemAdded(session, session.AwayTeam.Team, player)) {
                _searchItems.Add(new PracticeSessionSearchItem(session.Season.League, session.Season, session.AwayTeam.Team, player, null, session.PracticeType));
            }
        }

        private void SafeAddTeamsIfNotAdded(PracticeSession session) {
            if (!IsSearchItemAdded(session, session.HomeTeam.Team, null)) {
                _searchItems.Add(new PracticeSessionSearchItem(session.Season.League, session.Season, session.HomeTeam.Team, null, null, session.PracticeType));
            }

            if (session.HasAwayTeam && !IsSearchItemAdded(session, session.AwayTeam.Team, null)) {
                _searchItems.Add(new PracticeSessionSearchItem(session.Season.League, session.Season, session.AwayTeam.Team, null, null, session.PracticeType));
            }
        }

        private void SafeAddLabelIfNotAdded(PracticeSession session, string label) {
            if (!IsSearchItemAdded(session, session.HomeTeam.Team, null, label)) {
                _labels.Add(new PracticeSessionSearchItem(session.Season.League, session.Season, session.HomeTeam.Team, null, label, session.PracticeType));
            }

            if (session.HasAwayTeam && !IsSearchItemAdded(session, session.AwayTeam.Team, null, label)) {
                _labels.Add(new PracticeSessionSearchItem(session.Season.League, session.Season, session.AwayTeam.Team, null, label, session.PracticeType));
            }
        }

        /// <summary>
        /// A match needs the same season id, team id, label and session type. The player ids are
        /// compared through ?. so two null players count as equal. Team-only entries match only
        /// team-only entries. A label is looked up among the labels, anything else among the search
        /// items.
        /// </summary>
        private bool IsSearchItemAdded(PracticeSession session, Team team, Player player, string label = null) {
            // League is not compared; only the season id stands for where the entry came from.
            return (label == null ? _searchItems : _labels).Any(s => s.Season.Id == session.Season.Id && s.Team.Id == team.Id
                                                                          && s.Player?.Id == player?.Id && s.Label == label
                                                                          && s.SessionType == session.PracticeType);
        }

        /// <summary>
        /// Returns the home team when the player is on the home roster, or for any player in
        /// InfieldPitchers and OutfieldCatchers sessions; otherwise returns the away team if the
        /// player is on it, else null.
        /// </summary>
        private static Team GetPlayerTeam(Player player, PracticeSession session) {
            var result = session.HomeTeam.Players.Any(p => p.Player.Id.Equals(player.Id));
            // Example: in an InfieldPitchers session, a player listed only on the away roster
            // still resolves to the home team, because the away roster is never checked.
            if (result is false && session.PracticeType is PracticeSessionType.InfieldPitchers or PracticeSessionType.OutfieldCatchers) {
                result = true;
            }

            if (result) {
                return session.HomeTeam.Team;
            }

            if (session.HasAwayTeam) {
                if (session.AwayTeam.Players.Any(p => p.Player.Id.Equals(player.Id))) {
                    return session.AwayTeam.Team;
                }
            }

            return null;
        }

        /// <summary>
        /// Appends the session unless one with the same id is already listed for the team; a team
        /// seen for the first time starts a one-element list.
        /// </summary>
        private void TryAddTeam(string teamId, PracticeSession session) {
            if (_teamReferences.TryGetValue(teamId, out var sessions)) {
                if (sessions.All(s => !s.Id.Equals(session.Id))) {
                    sessions.Add(session);
                }
            }
            else {
                _teamReferences.Add(teamId, new List<PracticeSession>(capacity: 1) {
                    session
                });
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Unlike the internal search, this never yields an empty sequence.
        /// </summary>
        public IEnumerable<PracticeSessionSearchItem> SuggestTeamsAndPlayers(
            PracticeSessionType? practiceType,
            string leagueId,
            string seasonId,
            string teamId,
            string searchTerm,
            int numberOfPlayersToReturn,
            int numberOfTeamsToReturn) {
            var results = SuggestTeamsAndPlayersInternal(
                practiceType,
                leagueId,
                seasonId,
                teamId,
                searchTerm,
                numberOfPlayersToReturn,
                numberOfTeamsToReturn);

            // Example: a searchTerm that matches no player or team gives one item from the
            // parameterless constructor, with NoResult true and every other property null.
            if (!results.Any()) {
                return new PracticeSessionSearchItem[] {
                    new()
                };
            }

            return results;
        }

        /// <summary>
        /// Unlike SuggestTeamsAndPlayers, no match yields an empty sequence rather than a
        /// placeholder.
        /// </summary>
        public IEnumerable<string> SuggestLabels(
            PracticeSessionType? practiceType,
            string leagueId,
            string seasonId,
            string teamId,
            string searchTerm) {
            var results = SuggestLabelsInternal(
                practiceType,
                leagueId,
                seasonId,
                teamId,
                searchTerm);

            if (!results.Any()) {
                return Array.Empty<string>();
            }

            return results;
        }

        /// <summary>
        /// Returns the list instance held in the index, or an empty array for an unknown team id; a
        /// null teamId throws from Dictionary.TryGetValue, and the lock covers only the lookup.
        /// </summary>
        public IEnumerable<PracticeSession> GetTeamSessions(string teamId) {
            lock (_lockObject) {
                if (_teamReferences.TryGetValue(teamId, out var sessions)) {
                    return sessions;
                }
            }

            return Array.Empty<PracticeSession>();
        }


        /// <summary>
        /// Only the first non-blank id among teamId, seasonId and leagueId filters; for example,
        /// with teamId "t1" and seasonId "s1" the season is ignored. Player matches come first,
        /// then team matches, each with its own count.
        /// </summary>
        private PracticeSessionSearchItem[] SuggestTeamsAndPlayersInternal(
            PracticeSessionType? practiceSessionType,
            string leagueId,
            string seasonId,
            string teamId,
            string searchTerm,
            int numberOfPlayersToReturn,
            int numberOfTeamsToReturn) {
            if (string.IsNullOrWhiteSpace(teamId) is false) {
                // Player?.FullName ... == true drops team-only entries from the player half, since
                // a null Player gives null and not true; the team half matches on team name for
                // every entry, player entries included, and passes convertToTeamResult.
                return _searchItems
                      .Where(si => si.Team.Id.Id == teamId && si.Player?.FullName.ContainsTerm(searchTerm) == true)
                      .NormalizeResults(practiceSessionType, numberOfPlayersToReturn)

                      .Concat(_searchItems
                              .Where(si => si.Team.Id.Id == teamId && si.Team.FullName.ContainsTerm(searchTerm))
                              .NormalizeResults(practiceSessionType, numberOfTeamsToReturn, convertToTeamResult: true))
                      .ToArray();
            }

            if (string.IsNullOrWhiteSpace(seasonId) is false) {
                return _searchItems
                      .Where(si => si.Season.Id.Id == seasonId && si.Player?.FullName.ContainsTerm(searchTerm) == true)
                      .NormalizeResults(practiceSessionType, numberOfPlayersToReturn)

                      .Concat(_searchItems
                              .Where(si => si.Season.Id.Id == seasonId && si.Team.FullName.ContainsTerm(searchTerm))
                              .NormalizeResults(practiceSessionType, numberOfTeamsToReturn, convertToTeamResult: true))
                      .ToArray();
            }

            if (string.IsNullOrWhiteSpace(leagueId) is false) {
                return _searchItems
                      .Where(si => si.League.Id.Id == leagueId && si.Player?.FullName.ContainsTerm(searchTerm) == true)
                      .NormalizeResults(practiceSessionType, numberOfPlayersToReturn)

                      .Concat(_searchItems
                              .Where(si => si.League.Id.Id == leagueId && si.Team.FullName.ContainsTerm(searchTerm))
                              .NormalizeResults(practiceSessionType, numberOfTeamsToReturn, convertToTeamResult: true))
                      .ToArray();
            }

            // No id given, so both halves search every entry.
            return _searchItems
                  .Where(si => si.Player?.FullName.ContainsTerm(searchTerm) == true)
                  .NormalizeResults(practiceSessionType, numberOfPlayersToReturn)

                  .Concat(_searchItems
                          .Where(si => si.Team.FullName.ContainsTerm(searchTerm))
                          .NormalizeResults(practiceSessionType, numberOfTeamsToReturn, convertToTeamResult: true))
                  .ToArray();
        }

        /// <summary>
        /// Uses the same team, season, league precedence as SuggestTeamsAndPlayersInternal, capped
        /// at NumberOfLabelsToReturn.
        /// </summary>
        private string[] SuggestLabelsInternal(
            PracticeSessionType? practiceSessionType,
            string leagueId,
            string seasonId,
            string teamId,
            string searchTerm) {
            if (string.IsNullOrWhiteSpace(teamId) is false) {
                // string.Contains with a StringComparison throws on a null searchTerm, so callers
                // must pass at least an empty string, which matches every label.
                return _labels.Where(si => si.Team.Id.Id == teamId && si.Label.Contains(searchTerm, StringComparison.InvariantCultureIgnoreCase))
                              .NormalizeLabelsResults(practiceSessionType, NumberOfLabelsToReturn)
                              .ToArray();
            }

            if (string.IsNullOrWhiteSpace(seasonId) is false) {
                return _labels.Where(si => si.Season.Id.Id == seasonId && si.Label.Contains(searchTerm, StringComparison.InvariantCultureIgnoreCase))
                              .NormalizeLabelsResults(practiceSessionType, NumberOfLabelsToReturn)
                              .ToArray();
            }

            if (string.IsNullOrWhiteSpace(leagueId) is false) {
                return _labels.Where(si => si.League.Id.Id == leagueId && si.Label.Contains(searchTerm, StringComparison.InvariantCultureIgnoreCase))
                              .NormalizeLabelsResults(practiceSessionType, NumberOfLabelsToReturn)
                              .ToArray();
            }

            return _labels.Where(si => si.Label.Contains(searchTerm, StringComparison.InvariantCultureIgnoreCase))
                          .NormalizeLabelsResults(practiceSessionType, NumberOfLabelsToReturn)
                          .ToArray();
        }

        #endregion
    }
}
