/*
 * Fills a practice session model from stored records by running builders in a fixed order. Players
 * come first, then additional players taken from the substitution entries, then groups. Events
 * follow last, and only when both the stored session and its event records are supplied. The
 * second method runs just the player and group steps.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;

namespace Pelberia.Baseball.DataBuilders
{
    public static class PracticeSessionBuilder
    {
        public static void BuildPracticeSessionDetails(PracticeSession session, 
                                                       IEnumerable<PracticeSessionPlayer> sessionPlayers, 
                                                       IEnumerable<TrainingWorkoutGroup> sessionGroups,
                                                       IEnumerable<LineupEntry> sessionSubstitutions,
                                                       DataContracts.Baseball.Practice.PracticeSession? dbSession = null,
                                                       IEnumerable<PracticeEventEntity>? sessionEvents = null)
        {
            var sBuilder = new PracticeSessionPlayersBuilder(session, sessionPlayers);
            sBuilder.TryToBuildPracticeSessionPlayers();

            // Each substitution entry is converted to a player using the session's IsBaseball
            // flag, and the resulting sequence is passed to SetAdditionalSessionPlayers.
            session.SetAdditionalSessionPlayers(sessionSubstitutions.Select(s => GameEventsBuilder<PracticeSession, PracticeEventEntity>.BuildPlayer(s, session.IsBaseball())));

            var gBuilder = new PracticeSessionGroupsBuilder(session, sessionGroups);
            gBuilder.TryToBuildPracticeSessionGroups();

            // Events need both the stored session and the event records; if either is missing, the
            // method ends after the groups without any error.
            if (sessionEvents == null || dbSession == null)
                return;

            // The event sequence is materialized into an array once before the events builder
            // receives it.
            var evBuilder = new PracticeSessionEventsBuilder(session, dbSession, sessionEvents.ToArray());
            evBuilder.BuildEvents();
        }

        public static void BuildPracticeSessionPlayerAndGroupDetails(PracticeSession session, IEnumerable<PracticeSessionPlayer> sessionPlayers, IEnumerable<TrainingWorkoutGroup> sessionGroups)
        {
            var sBuilder = new PracticeSessionPlayersBuilder(session, sessionPlayers);
            sBuilder.TryToBuildPracticeSessionPlayers();

            var gBuilder = new PracticeSessionGroupsBuilder(session, sessionGroups);
            gBuilder.TryToBuildPracticeSessionGroups();
        }
    }
}
