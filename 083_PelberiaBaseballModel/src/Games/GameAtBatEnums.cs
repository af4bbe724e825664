using System;

namespace Pelberia.Baseball.Model.Games
{
    /// <summary>
    /// Unknown is 0, the default; the rest follow declaration order.
    /// </summary>
    public enum ArmReleaseAngle
    {
        Unknown,

        OverTheTop,

        ThreeQuarters,

        LowThreeQuarters,

        SideArm,

        Submarine,
    }

    /// <summary>
    /// Implicit values run from 0 (None) to 11 (Other).
    /// </summary>
    public enum AtBatEventType 
    {
        None,
        Pitch,
        PickOffAttempt,
        PickOff,
        PickOffError,
        LineupChange,
        Balk,
        IntentionalWalk,
        Challenge,
        InterruptionOfPlay,
        Replay,
        Other,
        /// <summary>
        /// Pinned at 12; a member inserted above would push Other to 12 as well, since C# allows
        /// duplicate values.
        /// </summary>
        RunnerLeftEarly = 12,
    }

    /// <summary>
    /// Explicit through 13, implicit from 14, then two members pinned near int.MaxValue; inserting
    /// a member between the pinned ones renumbers those after it.
    /// </summary>
    public enum AtBatResult
    {
        None = 0,

        Unknown = 1,

        /// <summary>
        /// The batter committed an illegal act
        /// to confuse or hinder the fielder from making a play.
        /// </summary>
        BatterInterference = 2,

        /// <summary>
        /// The batter either bunted the ball into a double play,
        /// or was forced out by the fielder who threw to
        /// another fielder covering a base.
        /// </summary>
        BuntGroundedIntoDoublePlay = 3,

        /// <summary>
        /// The fielder caught the ball and threw
        /// it to another fielder standing
        /// on base before the batter could
        /// reach the base.
        /// </summary>
        BuntGroundout = 4,

        /// <summary>
        /// The batter bunted the ball into the air
        /// and the fielder caught it before it hit the ground.
        /// </summary>
        BuntLineout = 5,

        BuntPopout = 6,

        /// <summary>
        /// The batter bunted up in the air and the
        /// fielder caught it before it touched the ground.
        /// </summary>
        BuntPopupIntoDoublePlay = 7,

        /// <summary>
        /// The catcher committed an illegal act
        /// to confuse or hinder the batter from hitting the ball.
        /// </summary>
        CatcherInterference = 8,

        /// <summary>
        /// The batter hit the ball and safely
        /// reached 2nd base.
        /// </summary>
        Double = 9,

        /// <summary>
        /// The batter either hit the ball into a double play,
        /// or was forced out by the fielder who threw to
        /// another fielder covering a base.
        /// </summary>
        DoublePlay = 10,

        /// <summary>
        /// The batter was interfered by fan.
        /// </summary>
        FanInterference = 11,

        /// <summary>
        /// The batter safely reached base and the runner
        /// on the base was forced out at the next base.
        /// </summary>
        [Obsolete("Use FieldersChoiceSafe value.")]
        FieldersChoice = 12,

        /// <summary>
        /// The obsolete FieldersChoice keeps 12 so existing values still map to a name; this member
        /// holds 13.
        /// </summary>
        FieldersChoiceOut = 13,

        /// <summary>
        /// The batter safely reached base and the fielder was determined to commit an error.
        /// </summary>
        FieldError,

        /// <summary>
        /// Pinned at 15, right after FieldError (14); the implicit members below then run up to
        /// BatterOutOfBox at 50.
        /// </summary>
        FlyBallIntoDoublePlay = 15,

        Flyout,

        Forceout,

        GroundedIntoDoublePlay,

        GroundedIntoTriplePlay,

        Groundout,

        /// <summary>
        /// The batter hit the ball and reached 2nd base
        /// based on the Ground Rule, according to the ballpark local rule.
        /// </summary>
        GroundRuleDouble,

        HitByPitch,

        HomeRun,

        IntentionalWalk,

        LinedIntoDoublePlay,

        LinedIntoTriplePlay,

        Lineout,

        Popout,

        PoppedIntoDoublePlay,

        RunnerOut,

        SacrificeBunt,

        SacrificeBuntDoublePlay,

        /// <summary>
        /// The batter hit the ball in the air
        /// and was caught by the fielder before
        /// contact with the ground was made.
        /// </summary>
        SacrificeFly,

        /// <summary>
        /// The batter hit the ball in the air
        /// and was out in a double play in which
        /// the fielder caught the ball before
        /// contact with the ground was made.
        /// </summary>
        SacrificeFlyDoublePlay,

        Single,

        Strikeout,

        StrikeoutDoublePlay,

        Triple,

        /// <summary>
        /// The offensive
        /// team recorded three outs on one play.
        /// </summary>
        TriplePlay,

        Walk,

        BuntLinedIntoDoublePlay,

        InfieldFlyRule,

        /// <summary>
        /// The fielder's throw caused the 
        /// batter to reach base safely or advance
        /// one or more additional bases,
        /// so long as the ball remains in play.
        /// </summary>
        ErrorThrow,

        FieldersChoiceSafe,

        HomeRunInsideThePark,

        /// <summary>
        /// A fielder committed an illegal act
        /// to confuse or hinder the batter from hitting the ball.
        /// </summary>
        FielderInterference,

        /// <summary>
        /// An offensive runner committed an illegal act
        /// to confuse or hinder the fielder while
        /// the ball is still in play.
        /// </summary>
        RunnerInterference,

        OtherOut,

        OtherSafe,

        /// <summary>
        /// BatterOutOfBox is 50; the next implicit member would be 51.
        /// </summary>
        BatterOutOfBox,

        /// <summary>
        /// The pitcher went three strikes and
        /// the batter reached the first
        /// base due to a wild pitch.
        /// </summary>
        StrikeoutSafeWildPitch = 2147483645,
        /// <summary>
        /// 2147483644 is int.MaxValue minus 3; an unvalued member added after it would take
        /// 2147483645 and duplicate StrikeoutSafeWildPitch.
        /// </summary>
        StrikeoutSafePassedBall = 2147483644,

        // Named by the pitch stats of the chart model (104); no member above means the same.
        FoulOut = 51,
        BuntOut = 52,
        CaughtStealing = 53,
        Shault = 54,
        PickedOff = 55,
        Balk = 56,
        PassedBall = 57,
        WildPitch = 58,
        RunnerOutAdvanceOnWildPitch = 59,
        WKStrikeout = 60,

        // Named by the baseball app's converters (087).
        Hit,
        NoPlay,

        // Named by the game builders of 077.
        ReachedOnError,
        DroppedThirdStrike,
        FieldersChoiceError,
        FieldersChoiceThrowingError,
        StrikeoutLooking,
        InPlayOut,

        // Named by the side-by-side video view model of 075.
        StrikeoutSwinging,

        // Named by the basic stats event box score builder of 075.
        AutomaticCourtesyRunner,
        YouthHit,
        ManagerProtest,
        ManagerProtestPlayConv,
        SacrificeFlyAdvancedOnCatch,
        SacrificeFlyCaughtStretchedShallowFly,
        DroppedThirdStrikeAdvancesSafe,
        DroppedThirdStrikeAdvancesOut,
        Ball,
        BuntFoulOut,
        DefensiveIndifference,
        GoToFirstAdvanced,
        StrikeoutBallAttached,
    }

    /// <summary>
    /// Same $BatPcAct1Enum in database.
    /// </summary>
    public enum AtBatResult2
    {
        /// <summary>
        /// Values are implicit, so declaration order fixes the numbers the summary ties to the
        /// database enum: None 0, Unknown 1, CaughtStealing2B 2.
        /// </summary>
        None,

        Unknown,

        /// <summary>
        /// A runner was caught stealing second base
        /// and it's recorded as an out.
        /// </summary>
        CaughtStealing2B,

        /// <summary>
        /// A runner was caught stealing third base
        /// and it's recorded as an out.
        /// </summary>
        CaughtStealing3B,

        /// <summary>
        /// A runner was caught attempting to
        /// steal home base and it's recorded as an out.
        /// </summary>
        CaughtStealingHome,

        DefensiveIndifference,

        /// <summary>
        /// An Error was commited.
        /// </summary>
        Error,

        /// <summary>
        /// The catcher missed the pitch that
        /// should have been an a strike.
        /// </summary>
        PassedBall,

        PickedOffStealing2B,

        PickedOffStealing3B,

        PickedOffStealingHome,

        /// <summary>
        /// The catcher throws to the first base
        /// to try to get the runner out.
        /// </summary>
        Pickoff1B,

        /// <summary>
        /// The catcher throws to the second base
        /// to try to get the runner out.
        /// </summary>
        Pickoff2B,

        /// <summary>
        /// The catcher throws to the third base
        /// to try to get the runner out.
        /// </summary>
        Pickoff3B,

        /// <summary>
        /// A runner tagged out.
        /// </summary>
        RunnerOut,

        StolenBase2B,

        StolenBase3B,

        StolenBaseHome,

        /// <summary>
        /// A runner successfully advanced one or more baese.
        /// </summary>
        WildPitch,
    }

    public enum BaseRunningType
    {
        /// <summary>
        /// Every member is pinned from 0 to 30 with no gaps; a new member needs an unused value
        /// such as 31.
        /// </summary>
        None = 0,

        /// <summary>
        /// The batter earned 1st base via a walk.
        /// </summary>
        Walk = 1,

        /// <summary>
        /// The runner was intentionally walked.
        /// </summary>
        IntentionalWalk = 2,

        /// <summary>
        /// The batter got hit by a pitch and awarded
        /// first base per the rule.
        /// </summary>
        HitByPitch = 3,

        /// <summary>
        /// A catcher is interfering and the batter is awarded first base.
        /// </summary>
        CatcherInterference = 4,

        SystemSafe = 5,

        SystemOut = 6,

        StretchSafe = 7,

        AdvanceOnTheThrow = 8,

        Error = 9,

        /// <summary>
        /// A pitcher committed a balk and runners safely advancing.
        /// </summary>
        Balk = 10,

        /// <summary>
        /// A base runner is forced to advance due to a batter reaching 1B.
        /// </summary>
        ForceOut = 11,

        RunnerOut = 12,

        RunnerInterference = 13,

        StretchOut = 14,

        SlideInterference = 15,

        /// <summary>
        /// A baserunner successfuly advances to second base or third base without the batter making contact with the ball.
        /// </summary>
        StolenBase = 16,

        StolenBaseError = 17,

        PickOffStolenBase = 18,

        PickOffError = 19,

        /// <summary>
        /// Fielders refrain from attempting to get runners out because runners are assumed to be patiently waiting at the bases (nothing about outcome of the PA).
        /// </summary>
        DefensiveIndifference = 20,

        PassedBall = 21,

        WildPitch = 22,

        /// <summary>
        /// Non-batted ball event, but runners advance safely as a result of that event.
        /// </summary>
        OtherNonBipSafe = 23,

        CaughtStealing = 24,

        PickOff = 25,

        PickedOffStealing = 26,

        DoubledOff = 27,

        /// <summary>
        /// A non-batted ball event which the runners made an unsuccessful attempt to advance to next stage. But not a caught stealing. 
        /// </summary>
        OtherNonBipOut = 28,

        /// <summary>
        /// Defenders committed an interference.
        /// </summary>
        DefensiveInterference = 29,

        RunnerLeftEarly = 30,

        // Named by the baseball app's converters (087).
        Advance,
        AdvanceUponAnError,
        CaughtInRundown,
        CaughtWayOffBase,
        Interference,
        SecondCaughtStealing,
        SecondSuccessfulSteal,
        ThirdSuccessfulSteal,

        // Named by the game builders of 077.
        Appeal,
        CourtesyRunner,
        Dead,
        Single,
        Double,
        Triple,
        HomeRun,
        Ejection,
        Obstruction,
        Other,
        Substitution,

        // Named by the multi-game builder of 075: a runner put out at an unknown base.
        UnknownOut,
    }

    [Flags]
    public enum Bases
    {
        Empty = 0, // 000
        /// <summary>
        /// Bit 0 is unused, so the value 1 names no base.
        /// </summary>
        B1 = 2, // 010
        B2 = 4, // 100
        B3 = 8, // 1000
        B1B2 = B1 | B2,
        B1B3 = B1 | B3,
        B2B3 = B2 | B3,
        /// <summary>
        /// 2 | 4 | 8 = 14, all three bases occupied; B1B3 is 2 | 8 = 10.
        /// </summary>
        B1B2B3 = B1 | B2 | B3,
    }

    public enum BatterHandsPosition
    { 
        Unknown,

        Normal,

        ChokedUp,

        ShowingBunt,

        OnKnob,
    }

    /// <summary>
    /// Unknown is 0 and None is 1, so an unset field reads as Unknown, not None.
    /// </summary>
    public enum BatterLegKick
    {
        Unknown,

        None,

        SmallStep,

        Step,

        HighStep,

        HeelRaise,

        ToeTap,
    }

    /// <summary>
    /// Values are implicit; StandardHit through PushHit take 7 to 10, so inserting a member earlier
    /// shifts them.
    /// </summary>
    public enum BuntType
    { 
        None,

        // https://en.wikipedia.org/wiki/Sacrifice_bunt
        Sacrifice,

        /// <summary>
        /// Intending to get on base instead of advancing the runners.
        /// </summary>
        Hit,

        Fake,

        /// <summary>
        /// Playing a sac bunt when a runner from third base dashes home by the surprise of bunt by the batter.
        /// Runner from third base doesn't wait for the bunt unlike a safety squeeze.
        /// </summary>
        Squeeze,

        /// <summary>
        /// Playing a sac bunt when a runner from third base starts running home when the batter successfully bunt the ball as a safety play.
        /// </summary>
        SafetySqueeze,

        StandardHit,

        DragHit,

        StandardSacrifice,

        PushHit,

        Blooper,

        Dribbler,

        Pop,

        Line,

        Flare,

        // Named by the data filters and reports of the baseball model.
        DragAttempt,
        PushAttempt,
        Unknown,
        FailedSacrifice,
        ForHit,
        FailedForHit,
        Dragged,
        Pushed,
        SuicideSqueeze,
        Bunt,
    };

    /// <summary>
    /// Actions combine, e.g. Block | Throw is 3.
    /// </summary>
    [Flags]
    public enum CatcherAction
    { 
        None = 0,

        Block = 1,

        Throw = 2,

        Frame = 4,

        Drop = 8,
    }

    public enum ChallengeResult
    {
        None, // The result is not apparent yet in the game.

        Reversed,

        Stands,

        Upheld,
    }

    internal enum ChangeLineupMode
    { 
        None,

        Start,

        Append,

        Insert,

        Edit,
    }

    /// <summary>
    /// Bit 7 (128) is unused; All is 1+2+4+8+16+32+64+256 = 383 and leaves out ClearOp.
    /// </summary>
    [Flags]
    public enum DataFieldsToCopy
    {
        None = 0,

        PitchType = 1 << 0,

        PitchResult = 1 << 1,

        PitchLocation = 1 << 2,

        PitchVelocity = 1 << 3,

        HitType = 1 << 4,

        PlateAppearanceResult = 1 << 5,

        HitLocation = 1 << 6,

        EventTimeStamps = 1 << 8,

        /// <summary>
        /// 1 &lt;&lt; 31 is int.MinValue, so any value holding ClearOp is negative.
        /// </summary>
        ClearOp = 1 << 31,

        All = PitchType | PitchResult | PitchLocation | PitchVelocity | HitType | PlateAppearanceResult | HitLocation | EventTimeStamps,
    }

    public enum DatabaseEventType
    { 
        AtBatEvent, // ExtendableEventDefinition

        Action, // ActionDefinition

        InitialPlateAppearance,

        ImplicitPickOffAttempt,

        // Named by the game builders of 077.
        Training,
        Testing,
        Standard,
        Annotation,
        LineupChange,
        PickOffAttempt,
        Play,
        Act,
    };

    /// <summary>
    /// None is 0 and Unknown is 10; the partial shifts take 8 and 9, after the extreme shifts.
    /// </summary>
    public enum DefensiveAlignmentInfield
    {
        None,

        StraightUp,

        ShiftLeft,

        ExtremeShiftLeft,

        ShiftRight,

        ExtremeShiftRight,

        OverShift,

        ExtremeShift,

        PartialShiftLeft,

        PartialShiftRight,

        Unknown,
    }

    public enum DisplayMode
    {
        None,

        IncludeInProgress,

        Complete,

        /// <summary>
        /// Default shares value 2 with Complete, so ToString on 2 may return either name, and
        /// parsing Default yields Complete.
        /// </summary>
        Default = Complete,

        // Named by the player seasons filter (075): the player's seasons summed up, as opposed to his history.
        Summary,
    }

    public enum DoubleHeader
    {
        /// <summary>
        /// None is 0; Game1 is 1 and Game2 is 2, so the value equals the game number.
        /// </summary>
        None,

        Game1,

        Game2,
    }

    /// <summary>
    /// Online is 0, so an unset state reads as Online.
    /// </summary>
    public enum EntityOfflineState
    {
        /// <summary>
        /// The file is stored only in the cloud (TeamNASDrivePath)
        /// </summary>
        Online,

        ScheduledForOffline,

        Downloading,

        /// <summary>
        /// The file is on local machine.
        /// Also available in the cloud (TeamNASDrivePath)
        /// </summary>
        Offline,

        IncompleteOffline,

        /// <summary>
        /// The tags related to the game (positions, etc) are downloaded into local DB
        ///  but the game file is not downloaded
        /// </summary>
        BasicOffline,
    }

    /// <summary>
    /// Online is 0, so an unset state reads as Online.
    /// </summary>
    public enum EntityOnlineState
    {
        /// <summary>
        /// All the data exist in the cloud, no local caches (slow response)
        /// </summary>
        Online,

        /// <summary>
        /// Any data manipulation has been done in the offline mode,
        /// and that has not been reflected to the cloud.
        /// </summary>
        [Obsolete("Use ReadyForSync instead; keep for legacy data in local database.", true)]
        OfflineOnly,

        /// <summary>
        /// The obsolete OfflineOnly keeps 1 so ReadyForSync stays 2; its attribute turns any
        /// reference to it into a compile error.
        /// </summary>
        ReadyForSync,

        Syncing,

        SyncFailed,
    }

    /// <summary>
    /// Values are implicit: fielding zones 1 to 16, HomePlate 17, home-run zones 18 to 24;
    /// inserting a zone renumbers every zone after it.
    /// </summary>
    public enum FieldZone
    {
        // Fielding Zone
        Unknown = 0,
        InfieldLeft,
        InfieldCenter,
        InfieldRight,
        OutfieldLeft,
        OutfieldLeftCenter,
        OutfieldCenter,
        OutfieldRightCenter,
        OutfieldRight,
        FoulTerritoryInfieldLeft,
        FoulTerritoryInfieldRight,
        FoulTerritoryOutfieldLeft,
        FoulTerritoryOutfieldRight,
        InfieldLeftFoulLine,
        InfieldRightFoulLine,
        OutfieldLeftFoulLine,
        OutfieldRightFoulLine,

        // Game Log Zone

        HomePlate,

        HomeRunLeft,
        HomeRunLeftCenter,
        HomeRunCenter,
        HomeRunRightCenter,
        HomeRunRight,
        HomeRunLeftFoulLine,
        HomeRunRightFoulLine,

        // Named by the data filters and reports of the baseball model.
        ThirdBase,
        Pitcher,
        FirstBase,
        Shortstop,
        SecondBase,
        Catcher,
        LeftField,
        LeftCenterField,
        CenterField,
        RightCenterField,
        RightField,
        LeftSide,
        RightSide,
        HomeRunLeftLine,
        HomeRunCenterLeft,
        HomeRunCenterRight,
        HomeRunRightLine,
        FoulLeftFieldDeep,
        FoulLeftField,
        FoulRightField,
        FoulRightFieldDeep,
        None,
        Infield,
        InfieldGrass,
        Foul2B,
        CenterInfield,
        BetweenShortstopAndThird,
        BetweenSecondAndThird,
        DeepOutfield,
        BetweenLeftOutfields,
        LeftOutfield,
        LeftCenterOutfield,
        CenterOutfield,
        RightCenterOutfield,
        RightOutfield,
        BetweenRightOutfields,
        FarGone,
        FoulOverFirst,
        FoulOverThird,
        CF,
        LF,
        LCF,
        RF,
        RCF,
    };

    /// <summary>
    /// Combination of fielder directions.
    /// </summary>
    [Flags]
    public enum FieldingDirections
    {
        /// <summary>
        /// Unknown is 0; directions combine, e.g. ComingIn | GoingLeft is 5.
        /// </summary>
        Unknown = 0,

        ComingIn = 1 << 0, // 1

        GoingBack = 1 << 1, // 2

        GoingLeft = 1 << 2, // 4

        GoingRight = 1 << 3, // 8

        /// <summary>
        /// 1 &lt;&lt; 4, that is 16.
        /// </summary>
        AtDefenderCombacker = 1 << 4
    };

    /// <summary>
    /// Single choice per row
    /// </summary>
    [Flags]
    public enum FieldingError
    {
        None = 0,

        Field = 1 << 0, // 1

        Throw = 1 << 1, // 2

        Receive = 1 << 2, // 4

        Interference = 1 << 3, // 8

        // Named by the game builders of 077.
        Ground = 1 << 4,
        Missed = 1 << 5,
        Dropped = 1 << 6,
        Both = 1 << 7,
    }

    [Flags]
    public enum FieldingErrors
    {
        /// <summary>
        /// The first four bits match FieldingError, so casting through int keeps those meanings;
        /// FanInterference adds 16.
        /// </summary>
        None = 0,

        Field = 1 << 0, // 1

        Throw = 1 << 1, // 2

        Receive = 1 << 2, // 4

        Interference = 1 << 3, // 8

        FanInterference = 1 << 4, // 16

        // Named by the game builders of 077.
        Error = 1 << 5,
        Glove = 1 << 6,
        Missed = 1 << 7,
        Dropped = 1 << 8,
    };

    [Flags]
    public enum FieldingExtraEfforts
    {
        None = 0,

        Diving = 1 << 0, // 1

        Sliding = 1 << 1, // 2

        /// <summary>
        /// Bit 3 (8) is unused; Barehanded is 16 and Lunging 32.
        /// </summary>
        Jumping = 1 << 2, // 4

        Barehanded = 1 << 4, // 16

        Lunging = 1 << 5, // 32
    };

    public enum FieldingType
    {
        /// <summary>
        /// This Barehanded is a FieldingType value, separate from the FieldingExtraEfforts flag of
        /// the same name.
        /// </summary>
        Unknown = 0,

        Clean,

        Stop,

        Deflected,

        KnockedDown,

        PickedUp,

        Bobbled,

        NotFieldedCleanly,

        Barehanded,

        Standard,
    };

    public enum FlagReason
    {
        /// <summary>
        /// None is 0; SameHitterAsInPreviousAtBat is 9 and UnexpectedHitterByBatOrder 10.
        /// </summary>
        None,

        MissingVideo,
        
        OtherVideoIssue,
        
        IncorrectPbp,
        
        PlayerNameIssue,
        
        LoggingIssue,
        
        DifficultLoggingEvent,
        
        NotSureHowToLog,
        
        Other,

        SameHitterAsInPreviousAtBat,

        UnexpectedHitterByBatOrder,
    }

    /// <summary>
    /// Values follow declaration order, not severity: Error is 0, Warning 1, Integrity 2, Fatal 3.
    /// </summary>
    public enum GameErrorSeverity
    {
        /// <summary>
        /// This is issues that can cause crash or unexpected behavior.
        /// </summary>
        Error,

        /// <summary>
        /// This is issues that are not significant for the game.
        /// </summary>
        Warning,

        /// <summary>
        /// This is issues in the server data integrity.
        /// </summary>
        Integrity,

        /// <summary>
        /// Issues that cannot handled and no confirnmation on the data integrity.
        /// </summary>
        Fatal,
    }

    /// <summary>
    /// Values do not follow the order of a game: InProgress is 1, UpComing 2, Logged 3, Suspended
    /// 4.
    /// </summary>
    public enum GameLogStatus
    {
        /// <summary>
        /// Not initialized yet.
        /// </summary>
        None,

        /// <summary>
        /// The game is in progress.
        /// </summary>
        InProgress,

        /// <summary>
        /// The game was scheduled, but not yet in progress nor completed.
        /// </summary>
        UpComing,

        /// <summary>
        /// The game is logged
        /// </summary>
        Logged,

        /// <summary>
        /// The game play has suspended in the middle.
        /// </summary>
        Suspended,

        /// <summary>
        /// The game is still open for logging on the client.
        /// </summary>
        Active,

        // Named by the game builders of 077.
        NotLogged,
        NotScored,
        Verified,
        Cancelled,
    }

    public enum GameTeamType
    { 
        None,

        Unknown = None,

        Home,

        Away,
    }

    [Flags]
    public enum Hand
    {
        /// <summary>
        /// Although marked Flags, values are implicit 0 to 3, so Switch equals Left | Right and
        /// HasFlag(Left) is true for Switch.
        /// </summary>
        None,

        Left,

        Right,

        Switch,

        Unknown,

        Either,

        // Named by the in-zone filter: NA is "no single hand", Any is stored as NA.
        NA,

        Any,

        // Named by the multi-game chart and the at-bat details of the baseball app: both hands seen together.
        Both,
    }

    /// <summary>
    /// Indicates speed of the hit.
    /// This may indicate the distance of the ball comes to the fielder.
    /// </summary>
    public enum HitQuality
    {
        /// <summary>
        /// Values are not ordered by speed: Hard 1, Soft 2, VeryHard 3, Medium 4, VerySoft 5;
        /// compare by member, not by number.
        /// </summary>
        None,

        /// <summary>
        /// The ball traveled at a certain speed.
        /// </summary>
        Hard,

        /// <summary>
        /// Number 1 below the average.
        /// The ball traveled at a certain speed.
        /// </summary>
        Soft,

        /// <summary>
        /// Number 2 above the average.
        /// The ball traveled at a considerably fast speed.
        /// </summary>
        VeryHard,

        /// <summary>
        /// Average speed of the ball.
        /// </summary>
        Medium,

        /// <summary>
        /// Number 2 below the average.
        /// The ball traveled at a considerably slow speed.
        /// </summary>
        VerySoft,

        // Named by the baseball app's converters (087).
        BarHit,
        CL,
        Error,
        TD,

        // Named by the data builders of 077.
        HangingChanger,
        Standard,
        // Named by the multi-game pitches of 075, which fold it into Medium.
        Solid,
    }

    public enum HitTrajectory
    {
        /// <summary>
        /// None (0) and Unknown (1) are distinct; BuntFlare is last at 12, apart from the other
        /// bunt members.
        /// </summary>
        None,

        Unknown,

        Bunt,
        
        BuntFlyBall,
        
        BuntGroundBall,
        
        BuntLineDrive,
        
        BuntPopup,

        FlyBall,

        GroundBall,

        LineDrive,

        Popup,

        Flare,

        BuntFlare,

        // Named by the zone and spray chart model and the pitch result control.
        BatBounce,
        FoulFly,
        // Named by the practice spray charts (063).
        Foul,
        Dropped,
        PitchesAway,
    };

    public enum HoldingRunner
    {
        None,

        OnTheBase,

        InFrontOfRunner,

        BehindRunner,

        // Named by the game builders of 077.
        LeadOff,
        Pickoff,
    }

    /// <summary>
    /// Read-only view; changes go through the internal setter interface below.
    /// </summary>
    public interface IAdvancedRunnerTags
    {
        bool RunnerGoing { get; }
        Slide Slide { get; }
        bool DelayedSteal { get; }
    }

    /// <summary>
    /// Internal, so only this assembly can change these tags.
    /// </summary>
    internal interface IAdvancedRunnerTagsSetter : IAdvancedRunnerTags
    {
        void SetRunnerGoing(bool value);
        void SetSlide(Slide value);
        void SetDelayedSteal(bool value);
    }

    public interface IAdvancedTags
    {
        IPitcherAdvancedTags Pitcher { get; }
        IBatterAdvancedTags Batter { get; }
        ICatcherAdvancedTags Catcher { get; }
    }

    /// <summary>
    /// Internal; each alignment getter has a matching setter.
    /// </summary>
    internal interface IAlignmentsEvent
    {
        InfieldDepth InfieldDepth { get; }
        InfieldAlignment InfieldAlignment { get; }
        OutfieldDepth OutfieldDepth { get; }
        OutfieldAlignment OutfieldAlignment { get; }
        void SetInfieldDepth(InfieldDepth value);
        void SetInfieldAlignment(InfieldAlignment value);
        void SetOutfieldDepth(OutfieldDepth value);
        void SetOutfieldAlignment(OutfieldAlignment value);
    }

    /// <summary>
    /// Adds setters to IReadOnlyAtBatCount and equates and compares against both the read-only and
    /// the mutable form.
    /// </summary>
    public interface IAtBatCount : IReadOnlyAtBatCount, IEquatable<IReadOnlyAtBatCount>, IComparable<IReadOnlyAtBatCount>, IEquatable<IAtBatCount>, IComparable<IAtBatCount>
    {
        int Balls { get; set; }
        int Strikes { get; set; }
    }
}
