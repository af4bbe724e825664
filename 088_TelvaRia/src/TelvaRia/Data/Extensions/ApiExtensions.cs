/*
 * Helpers for API calls: turn a failed Response into an exception, map the combined
 * regular-and-playoffs competition to EntityId.Empty, and build a string key from a league id and
 * a competition id.
 */
using System;
using System.Linq;

using TelvaRia.Model;
using LanvaLix;

namespace TelvaRia.Data.Extensions
{
    public static class ApiExtensions
    {
        public static void ThrowIfFailed(this Response response)
        {
            if (response is null)
            {
                throw new ArgumentNullException(nameof(response));
            }

            // All error messages are joined, one per line, into a single plain Exception.
            if (response.Failed)
            {
                throw new Exception(string.Join(Environment.NewLine, response.Errors));
            }
        }

        public static EntityId GetCompetitionIdApiSafe(this EntityId competitionId)
        {
            return competitionId == DbConstants.Competitions.RegularAndPlayoffs
                ? EntityId.Empty
                : competitionId;
        }

        public static string GetCompetitionDefinitionKey(this EntityId competitionId, EntityId leagueId)
        {
            if (leagueId.IsEmpty)
            {
                throw new ArgumentNullException(nameof(leagueId));
            }

            // The combined competition becomes empty here, so it gives the same key as no
            // competition: league 7 gives "7:ALL", and competition 3 gives "7:COMP:3".
            var compId = competitionId.GetCompetitionIdApiSafe();

            return compId.IsEmpty
                ? $"{leagueId.Id}:ALL"
                : $"{leagueId.Id}:COMP:{compId.Id}";
        }
    }
}
