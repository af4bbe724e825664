/*
 * Gathers every criterion of one saved games filter: game iids, season, competition, league, team
 * and division, period and spread ranges, players and lineups, and arrays of filter entities for
 * results, shot distances, play types and other categories. Only the team id is fixed at
 * construction; every other property is set afterwards and starts at its default.
 */
using LanvaLix.Basketball;

namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class GamesFilter
    {
        public uint[] GamesIids { get; set; }
        public uint Season { get; set; }
        public bool IncludeNonPossessions { get; set; }
        public bool IncludePossessions { get; set; }
        public bool IncludeLocalCapture { get; set; }
        /// <summary>
        /// Identifier is a struct, so an unset League is never null, but its IsEmpty returns true.
        /// </summary>
        public Identifier League { get; set; }
        public PeriodFilterEntity[] Periods { get; set; }
        public SpreadFilterEntity[] Spreads { get; set; }
        public IFilterEntity[] Results { get; set; }
        public uint CompetitionId { get; set; }
        public Identifier Team { get; set; }
        public Identifier Division { get; set; }
        public uint[] OpponentTeams { get; set; }
        public uint[] TaggedByUsers { get; set; }
        public uint[] DefensivePlayers { get; set; }
        public BallHandler[] BallHandlers { get; set; }
        public LineupTracker[] LineupTrackers { get; set; }
        public LineupTracker[] DefenseLineup { get; set; }
        public IFilterEntity[] ShotsDistances { get; set; }
        public IFilterEntity[] OutOfBounds { get; set; }
        public IFilterEntity[] Defenses { get; set; }
        public IFilterEntity[] DoubleTraps { get; set; }
        public IFilterEntity[] PlayTypes { get; set; }
        public IFilterEntity[] DriveDirections { get; set; }
        public IFilterEntity[] PostupDrives { get; set; }
        public IFilterEntity[] DerivedFrom { get; set; }
        public IFilterEntity[] AfterPass { get; set; }
        public IFilterEntity[] ShotTypes { get; set; }

        public bool Defensive { get; set; }

        /// <summary>
        /// It is get-only, so only the constructor sets it, and the class has no parameterless
        /// constructor.
        /// </summary>
        public int MySqlTeamId { get; }
        
        public GamesFilter(int mySqlTeamId)
        {
            MySqlTeamId = mySqlTeamId;
        }
    }
}
