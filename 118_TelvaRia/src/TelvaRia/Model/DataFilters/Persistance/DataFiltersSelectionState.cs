/*
 * Snapshot of every data filter's selection, with one slot per filter that each filter reads and
 * writes through its own state type; PeriodTimeFilter, for example, uses PeriodTime. Several slots
 * share a type, such as Players and AssistedBy, and the offensive and defensive lineups.
 */
namespace TelvaRia.Model.DataFilters.Persistance
{
    public class DataFiltersSelectionState
    {
        /// <summary>
        /// Only the four composite containers are created here; every other slot stays null until a
        /// filter saves into it, so code that reads the state must allow null slots.
        /// </summary>
        public DataFiltersSelectionState()
        {
            PlayTypesDriveDirections = new();
            DerivedFromAfterPass = new();
            DefenseHalfCourt = new();
            ShotDistances = new();
        }

        public TeamFilterSelectionState Team { get; set; }
        public PossessionFilterSelectionState Possession { get; set; }
        public PlayersBasedFilterSelectionState Players { get; set; }
        public PlayersBasedFilterSelectionState AssistedBy { get; set; }
        public LineupFilterSelectionState OffensiveLineup { get; set; }
        public LineupFilterSelectionState DefensiveLineup { get; set; }
        public BallHandlersFilterSelectionState BallHandlers { get; set; }

        /// <summary>
        /// A container whose PlayTypes, DriveDirections and PostUps parts are each filled
        /// separately.
        /// </summary>
        public PlayTypesDriveDirectionsSelectionState PlayTypesDriveDirections { get; set; }
        public ShotResultsFilterSelectionState ShotResults { get; set; }
        public ShotDistancesFilterSelectionState ShotDistances { get; set; }

        public ShotTypesFilterSelectionState ShotTypes { get; set; }
        public OutOfBoundsTypesFilterSelectionState OutOfBoundsTypes { get; set; }
        public DerivedFromAfterPassSelectionState DerivedFromAfterPass { get; set; }
        public GamesFilterSelectionState Games { get; set; }

        public OpponentsFilterSelectionState Opponents { get; set; }

        /// <summary>
        /// Typed through the PrimaryDefenders namespace rather than Persistance.
        /// </summary>
        public PrimaryDefenders.PrimaryDefendersFilterSelectionState PrimaryDefenders { get; set; }

        public DefenseHalfCourtSelectionState DefenseHalfCourt { get; set; }
        public PlayTypesFilterSelectionState PlayTypes { get; set; }

        public PlayTypesWithSubGroupsFilterSelectionState PlayTypesWithSubGroups { get; set; }
        public PeriodTimeFilterSelectionState PeriodTime { get; set; }
        public SpreadFilterSelectionState Spread { get; set; }
        public TagAuthorsFilterSelectionState TagAuthors { get; set; }
        public GenericFilterSelectionState Generic { get; set; }
    }
}
