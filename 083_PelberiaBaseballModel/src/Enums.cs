namespace Pelberia.Baseball.Model
{
    /// <summary>
    /// Enumerates the the types of versionable entities within the database.
    /// </summary>
    public enum AggregateRootType
    {
        /// <summary>
        /// No type specified
        /// </summary>
        None = 0,

        /// <summary>
        /// Baseball or Softball games within Pelberia.
        /// </summary>
        Game,

        /// <summary>
        /// Batting or Bullpen practice session within Pelberia
        /// </summary>
        PracticeSession,

        // Named by the data filters and reports of the baseball model.
        GameSession,

        // Named by the local video imports provider: the imports it hands to upload jobs.
        ContentPro,

        // Named by the game events builder of 077: the event stream of a game tagged in Pelberia.
        GameEventStreamForPelberiaTagging,
    }

    /// <summary>
    /// Values are implicit, so inserting a member renumbers PitchCom and anything after it.
    /// </summary>
    public enum DataExportType
    {
        JSON,

        CSV,

        PitchCom,
    }

    /// <summary>
    /// None is 0 and so the value of an unset field; the rest follow declaration order.
    /// </summary>
    public enum EntityShareState
    { 
        None,
    
        Shared,

        Copied,

        NotCopied,

        UpdateAvailable,

        CopyInProgress,

        Failed,

        SharedByMe,
    }

    public enum MeasureVelocity
    {
        /// <summary>
        /// User selection for which unit of measure they wish to track the velocity of a pitch.
        /// This value represents no selection was made.
        /// </summary>
        None,

        /// <summary>
        /// Miles Per Hour
        /// </summary>
        MPH,

        /// <summary>
        /// Kilometer Per Hour
        /// </summary>
        KPH,
    }

    public enum TeamPlayerSearchError
    { 
        None,

        Network,

        SearchBasedOnSelection,

        Unknown,
    }

    public enum UserRole
    {
        None,

        ExternalCustomer,

        InternalLogger,

        Administrator,

        NonQaAdministrator,

        SuperUser,

        SystemAdmin,

        // Named by the user scope check (075).
        Limited,
        Full,

        // Named by the game view: a league user loads GameChanger games from the league.
        League,
    }

    /// <summary>
    /// None (0) and Unknown (4) are separate values; an unset field reads as None.
    /// </summary>
    public enum VideoAngleType
    {
        None,
        Default,
        Home,
        Away,
        Unknown,
    }
}
