/*
 * Read-only bundle pairing a TeamFilter with resolved league, season, division, competition and
 * team objects plus the defensive flag; conference and team division have no counterpart here.
 */
using TelvaRia.Model.Games;

namespace TelvaRia.Model.DataFilters.Team
{
    public class TeamFilterArgs
    {
        public TeamFilterArgs(TeamFilter filter, League league, Season season, Division division, Competition competition, Model.Games.Team team, bool defensive)
        {
            Filter = filter;
            League = league;
            Season = season;
            Division = division;
            Competition = competition;
            Team = team;
            Defensive = defensive;
        }

        public TeamFilter Filter { get; }

        public League League { get; }

        public Season Season { get; }

        public Division Division { get; }

        public Competition Competition { get; }

        /// <summary>
        /// Qualified as Model.Games.Team because inside the TelvaRia.Model.DataFilters.Team
        /// namespace a bare Team resolves to that namespace.
        /// </summary>
        public Model.Games.Team Team { get; }

        public bool Defensive { get; }
    }
}
