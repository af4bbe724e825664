using LanvaLix.Sport;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// One plate appearance, holding participants, base state, batted-ball data and logging status.
    /// </summary>
    public class AtbatEntity : BaseballEntity
    {
        /// <summary>
        /// Gets or sets the atbat number.
        /// </summary>
        /// <value>
        /// The atbat number.
        /// </value>
        public int Num { get; set; }

        /// <summary>
        /// Gets or sets the type of the event.
        /// </summary>
        /// <value>
        /// The type of the event.
        /// </value>
        public AtbatType Event { get; set; }

        /// <summary>
        /// Second classification of the at-bat outcome, kept beside Event.
        /// </summary>
        public AtbatType2 Event2 { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the batter.
        /// </summary>
        /// <value>
        /// The identifier of the batter.
        /// </value>
        public BaseballEventPlayer Batter { get; set; }

        /// <summary>
        /// Gets or sets the stand.
        /// </summary>
        /// <value>
        /// The stand.
        /// </value>
        public LeftRight Stand { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the pitcher.
        /// </summary>
        /// <value>
        /// The identifier of the pitcher.
        /// </value>
        public BaseballEventPlayer Pitcher { get; set; }

        /// <summary>
        /// Gets or sets the throws.
        /// </summary>
        /// <value>
        /// The throws.
        /// </value>
        public LeftRight Throws { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the catcher.
        /// </summary>
        /// <value>
        /// The identifier of the catcher.
        /// </value>
        public BaseballEventPlayer Catcher { get; set; }

        /// <summary>
        /// Gets or sets the on1B.
        /// </summary>
        /// <value>
        /// The on1B.
        /// </value>
        public BaseballEventPlayer On1B { get; set; }

        /// <summary>
        /// Gets or sets the on2B.
        /// </summary>
        /// <value>
        /// The on2B.
        /// </value>
        public BaseballEventPlayer On2B { get; set; }

        /// <summary>
        /// Gets or sets the on3B.
        /// </summary>
        /// <value>
        /// The on3B.
        /// </value>
        public BaseballEventPlayer On3B { get; set; }

        /// <summary>
        /// Runners before the at-bat; comparing with On1B through On3B shows base advancement.
        /// </summary>
        public BaseballEventPlayer PrevOn1B { get; set; }

        public BaseballEventPlayer PrevOn2B { get; set; }

        public BaseballEventPlayer PrevOn3B { get; set; }

        /// <summary>
        /// Gets or sets the on deck.
        /// </summary>
        /// <value>
        /// The on deck.
        /// </value>
        public BaseballEventPlayer OnDeck { get; set; }

        /// <summary>
        /// Gets or sets the runs batted in.
        /// </summary>
        /// <value>
        /// The runs batted in.
        /// </value>
        public int Rbi { get; set; }

        /// <summary>
        /// Gets or sets the landing location.
        /// </summary>
        /// <value>
        /// The landing location.
        /// </value>
        public Coordinates LandingLocation { get; set; }

        /// <summary>
        /// Where the ball was fielded, distinct from where it landed.
        /// </summary>
        public Coordinates FieldingLocation { get; set; }


        /// <summary>
        /// Gets or sets the exit velocity.
        /// </summary>
        /// <value>
        /// The exit velocity.
        /// </value>
        public double ExitVelocity { get; set; }

        /// <summary>
        /// Gets or sets the trajectory.
        /// </summary>
        /// <value>
        /// The trajectory.
        /// </value>
        public Trajectory Trajectory { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [us assisted].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [us assisted]; otherwise, <c>false</c>.
        /// </value>
        public bool Unassisted { get; set; }

        /// <summary>
        /// Gets or sets the third strike.
        /// </summary>
        /// <value>
        /// The third strike.
        /// </value>
        public ThirdStrikeKind ThirdStrike { get; set; }

        /// <summary>
        /// Gets or sets the home run.
        /// </summary>
        /// <value>
        /// The home run.
        /// </value>
        public HomeRunKind HomeRun { get; set; }

        /// <summary>
        /// Gets or sets the flag.
        /// </summary>
        /// <value>
        /// The flag.
        /// </value>
        public bool? Flag { get; set; }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        /// <value>
        /// The notes.
        /// </value>
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>
        /// The order.
        /// </value>
        public int Order { get; set; }

        /// <summary>
        /// Locked and RequiresQa are independent flags set during logging and review.
        /// </summary>
        public bool Locked { get; set; }

        public bool RequiresQa { get; set; }

        /// <summary>
        /// Sequence of this at-bat within its inning, separate from the game-wide Num.
        /// </summary>
        public int AtbatCountInning { get; set; }

        public FieldZone FieldZone { get; set; }
         
    }
}
