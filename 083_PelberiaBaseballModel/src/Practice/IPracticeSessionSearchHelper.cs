/*
 * Suggests teams, players and labels, and lists a team's sessions. No method but Initialize takes
 * sessions, so every search runs over the array passed to Initialize.
 */
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.Practice
{
    public interface IPracticeSessionSearchHelper
    {
        void Initialize(PracticeSession[] sessions);
        /// <summary>
        /// Results are narrowed by practice type, league, season, team and search term. The two
        /// counts cap players and teams separately.
        /// </summary>
        IEnumerable<PracticeSessionSearchItem> SuggestTeamsAndPlayers(
                PracticeSessionType? practiceType,
                string leagueId,
                string seasonId,
                string teamId,
                string searchTerm,
                int numberOfPlayersToReturn,
                int numberOfTeamsToReturn);
        IEnumerable<string> SuggestLabels(
                PracticeSessionType? practiceType,
                string leagueId,
                string seasonId,
                string teamId,
                string searchTerm);
        IEnumerable<PracticeSession> GetTeamSessions(string teamId);

    }
}
