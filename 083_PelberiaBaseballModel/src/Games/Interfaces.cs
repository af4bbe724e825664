using ReactiveUI;
using Pelberia.Baseball.Model.Games.Video;
using Pelberia.Baseball.Model.CustomTagging;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.Games
{
    #region IGame

    /// <summary>
    /// Writable view of an at-bat event. It can be compared both with read-only events and with
    /// other writable ones, so mixed collections of either kind can be ordered.
    /// </summary>
    public interface IAtBatEvent
        : IReactiveObject, IComparable<IReadOnlyAtBatEvent>, IReadOnlyAtBatEvent, IComparable<IAtBatEvent>
    {
        AtBat AtBat { get; }

        string Abbreviation { get; }

        string ShortAbbreviation { get; }

        IEventAnnotation Annotation { get; }

        // Which pitcher pitched at this moment.
        // We use GamePlayer for pitcher instead of frequently used Player (ex. look at pitchersPitched dictionary)
        IGamePlayerShift PitcherShift { get; }

        // Which batter was batting at this moment.
        // We use GamePlayer for batter instead of frequently used Player (ex. look at pitchersPitched dictionary)
        IGamePlayerShift BatterShift { get; }

        // Which catcher was catching at this moment.
        // We use GamePlayer for catcher instead of frequently used Player (ex. look at pitchersPitched dictionary)
        IGamePlayerShift CatcherShift { get; }

        // --------------------------------
        Hand PitchHand { get; set; }
        Hand BatHand { get; set; }

        DateTime Utc { get; set; }

        /// <summary>
        /// Check last non virtual event in inning half. Usually actual outs count after at bat will be updated (<see cref="HitByPitch_Tests"/>).
        /// </summary>
        IReadOnlyAtBatCount CountAfter { get; }

        /// <summary>
        /// Check last non virtual event in inning half. Usually actual outs count after at bat will be updated (<see cref="HitByPitch_Tests"/>).
        /// </summary>
        int OutsCountInEvent { get; }

        /// <summary>
        /// Check last non virtual event in inning half. Usually actual outs count after at bat will be updated (<see cref="HitByPitch_Tests"/>).
        /// </summary>
        int OutsCountAfter { get; }

        /// <summary>
        /// Check last non virtual event in inning half. Usually actual outs count after at bat will be updated (<see cref="HitByPitch_Tests"/>).
        /// </summary>
        IReadOnlyScore ScoreAfter { get; }

        /// <summary>
        /// Shifted lineups (GamePlayer list) before current event.
        /// </summary>
        IGameTeamLineup OffenseLineupBefore { get; }

        /// <summary>
        /// Shifted lineups (GamePlayer list) before current event. These lineups reflect actual logged shifts before event is logged.
        /// Note: Lineup cannot be changed retroactively.
        /// </summary>
        IGameTeamLineup DefenseLineupBefore { get; }

        /// <summary>
        /// Shifted lineups (GamePlayer list) after current event. These lineups reflect actual logged shifts after event is logged.
        /// Note: Lineup cannot be changed retroactively.
        /// </summary>
        IGameTeamLineup OffenseLineupAfter { get; }

        /// <summary>
        /// Shifted lineups (GamePlayer list) after current event. These lineups reflect actual logged shifts after event is logged.
        /// Note: Lineup cannot be changed retroactively.
        /// </summary>
        IGameTeamLineup DefenseLineupAfter { get; }

        IReadOnlyCollection<BaseRunning> BaseRunnings { get; }

        IAdvancedTags AdvancedTags { get; }

        string PracticeSessionGroupId { get; set; }

        VideoAnalysisInfo VideoAnalysis { get; set; }

        // Duplicate of a game. Fill when export assets when game stats.
        SourceInfo SourceInfo { get; set; }

        string ExternalIdMlbam { get; set; }

        // Duplicate of a game. Fill when export assets when game stats.
        IEnumerable<string> PitchComAwayTeam { get; set; }

        // Duplicate of a game. Fill when export assets when game stats.
        IEnumerable<string> PitchComHomeTeam { get; set; }

        // -----------------------

        bool IsFirstEventInGame { get; }

        bool IsLastEventInGame { get; }

        bool IsFirstEventInInning { get; }

        bool IsLastEventInInning { get; }

        bool IsFirstEventInInningHalf { get; }

        bool IsLastEventInInningHalf { get; }

        bool IsFirstEventInAtBat { get; }

        bool IsLastEventInAtBat { get; }

        // ---------------

        IEnumerable<IAtBatEvent> PreviousEventsInGame { get; }

        /// <summary>
        /// Gets the previous events in game and reverses order.
        /// </summary>
        IEnumerable<IAtBatEvent> PreviousEventsInGameReversed { get; }

        IAtBatEvent PreviousEventInGame { get; }

        IAtBatEvent PreviousEventInAtBat { get; }

        IAtBatEvent PreviousEventInInningHalf { get; }

        IEnumerable<IAtBatEvent> NextEventsInGame { get; }

        IAtBatEvent NextEventInGame { get; }

        IEnumerable<IAtBatEvent> PreviousEventsInAtBat { get; }

        /// <summary>
        /// Gets the previous events in at bat and reverses order.
        /// </summary>
        IEnumerable<IAtBatEvent> PreviousEventsInAtBatReversed { get; }

        IEnumerable<IAtBatEvent> NextEventsInAtBat { get; }

        IAtBatEvent NextEventInAtBat { get; }

        IAtBatVideoEvent PreviousVideoEventInGame { get; }

        IAtBatVideoEvent NextVideoEventInGame { get; }

        IEnumerable<IPitchEvent> PreviousPitchEventsInGame { get; }

        /// <summary>
        /// Gets the previous events in game and reverses order.
        /// </summary>
        IEnumerable<IPitchEvent> PreviousPitchEventsInGameReversed { get; }

        IPitchEvent PreviousPitchEventInGame { get; }

        IEnumerable<IPitchEvent> NextPitchEventsInGame { get; }

        IPitchEvent NextPitchEventInGame { get; }

        IEnumerable<IPitchEvent> PreviousPitchEventsInInningHalf { get; }

        /// <summary>
        /// Gets the previous events in inning half and reverses order.
        /// </summary>
        IEnumerable<IPitchEvent> PreviousPitchEventsInInningHalfReversed { get; }

        /// <summary>
        /// Gets the previous events in game of the same previous inning half kind.
        /// </summary>
        IEnumerable<IPitchEvent> PreviousPitchEventsOfSameInningHalfKind { get; }

        /// <summary>
        /// Gets the previous events in game of the same previous inning half kind, and reverses order.
        /// </summary>
        IEnumerable<IPitchEvent> PreviousPitchEventsOfSameInningHalfKindReversed { get; }

        IPitchEvent PreviousPitchEventInInningHalf { get; }

        IEnumerable<IAtBatEvent> NextEventsInInningHalf { get; }

        IEnumerable<IPitchEvent> NextPitchEventsInInningHalf { get; }

        IPitchEvent NextPitchEventInInningHalf { get; }

        IEnumerable<IPitchEvent> PreviousPitchEventsInAtBat { get; }

        /// <summary>
        /// Gets the previous events in at bat and reverses order.
        /// </summary>
        IEnumerable<IPitchEvent> PreviousPitchEventsInAtBatReversed { get; }

        IPitchEvent PreviousPitchEventInAtBat { get; }

        IEnumerable<IPitchEvent> NextPitchEventsInAtBat { get; }

        IPitchEvent NextPitchEventInAtBat { get; }


        // ---------------

        IEnumerable<Pitch> PreviousPitchesInGame { get; }

        /// <summary>
        /// Gets the previous events in game and reverses order.
        /// </summary>
        IEnumerable<Pitch> PreviousPitchesInGameReversed { get; }

        IEnumerable<Pitch> NextPitchesInGame { get; }

        IEnumerable<Pitch> NextPitchesInInningHalf { get; }

        IEnumerable<Pitch> PreviousPitchesInAtBat { get; }

        /// <summary>
        /// Gets the previous events in at bat and reverses order.
        /// </summary>
        IEnumerable<Pitch> PreviousPitchesInAtBatReversed { get; }

        /// <summary>
        /// Gets the previous events in game of the same previous inning half kind.
        /// </summary>
        IEnumerable<Pitch> PreviousPitchesOfSameInningHalfKind { get; }

        /// <summary>
        /// Gets the previous events in game of the same previous inning half kind, and reverses order.
        /// </summary>
        IEnumerable<Pitch> PreviousPitchesOfSameInningHalfKindReversed { get; }

        Pitch PreviousPitchInGame { get; }

        Pitch PreviousPitchInAtBat { get; }

        IEnumerable<Pitch> NextPitchesInAtBat { get; }

        Pitch NextPitchInAtBat { get; }

        Pitch NextPitchInGame { get; }

        // ------------------

        Pitch InsertPitchBefore();
        IGameTeamLineup GetLineupBefore(GameTeamType teamType);
        IGameTeamLineup GetLineupAfter(GameTeamType teamType);

        // Change any position or lineups peacemeal before the current event in sequence.
        CompositeLineupChange ChangeLineupsBefore(IEnumerable<IGamePlayerShiftInfo> lineups);

        /// <summary>
        /// All three counts are returned through out parameters. inclusive decides whether this
        /// event itself is counted.
        /// </summary>
        void CalculateTotalPitcherBallsStrikesBefore(Player pitcher, bool inclusive, out int pitches, out int balls, out int strikes);

        // -----------------

        Pitch ReplaceWithPitch();
        /// <summary>
        /// baseIndex gives the base the pick-off targets. It is stored on the new event as
        /// IPickOffEvent.BaseIndex.
        /// </summary>
        IPickOffEvent ReplaceWithPickOffEvent(PickOffEventType eventType, int baseIndex);
        Balk ReplaceWithBalk();
        RunnerLeftEarly ReplaceWithRunnerLeftEarly();
        IntentionalWalk ReplaceWithIntentionalWalk();
        Replay ReplaceWithReplay();
        Challenge ReplaceWithChallenge();
        InterruptionOfPlay ReplaceWithInterruptionOfPlay();
        OtherEvent ReplaceWithOther();

        // ---------------

        void Remove();

        /// <summary>
        /// Takes a change in the pitch count rather than a new total, so callers pass the
        /// difference between the old and new counts.
        /// </summary>
        void UpdateTotalPitchesCountForOtherPitcherEvents(int pitchesCountChange);
    }

    /// <summary>
    /// At-bat event that also carries video. Replays lists the replay events linked to it.
    /// </summary>
    public interface IAtBatVideoEvent
        : IAtBatEvent, IVideoEvent, IReadOnlyAtBatVideoEvent, IComparable<IAtBatVideoEvent>
    {
        bool SupportsUntilNextEventVideo { get; }

        IEnumerable<Replay> Replays { get; }
    }

    /// <summary>
    /// Pitch-level event. It adds writable counts, outs, runners, fielding and defensive alignment
    /// to the video event interfaces.
    /// </summary>
    public interface IPitchEvent
        : IAtBatVideoEvent, IDatabaseIdEvent, IReadOnlyPitchEvent, IComparable<IPitchEvent>
    {
        int NumberInAtBat { get; }

        PitchEventType PitchEventType { get; }

        /// <summary>
        /// Marked obsolete with error set to true, so any code that reads this property fails to
        /// compile. Use the shift property below it instead.
        /// </summary>
        [System.Obsolete("Use PitcherShift instead.", error: true)]
        GamePlayer Pitcher { get; }

        /// <summary>
        /// Any read of this property is a compile error. Use BatterShift instead.
        /// </summary>
        [System.Obsolete("Use BatterShift instead.", error: true)]
        GamePlayer Batter { get; }

        /// <summary>
        /// Any read of this property is a compile error. Use CatcherShift instead.
        /// </summary>
        [System.Obsolete("Use CatcherShift instead.", error: true)]
        GamePlayer Catcher { get; }

        /// <summary>
        /// Adds a setter to the getter-only shift declared on IAtBatEvent and IReadOnlyAtBatEvent,
        /// so pitch events are the events whose participants can be reassigned.
        /// </summary>
        IGamePlayerShift PitcherShift { get; set; }

        IGamePlayerShift BatterShift { get; set; }

        IGamePlayerShift CatcherShift { get; set; }

        Hand PitchHand { get; set; }
        Hand BatHand { get; set; }

        /// <summary>
        /// The writable score type here narrows the read-only ScoreBefore from IReadOnlyAtBatEvent.
        /// </summary>
        IScore ScoreBefore { get; }

        IAtBatCount CountBefore { get; }

        IAtBatCount CountAfter { get; }

        /// <summary>
        /// Settable here, unlike the getter-only OutsCountBefore on the read-only interface.
        /// </summary>
        int OutsCountBefore { get; set; }

        int OutsCountAfter { get; set; }

        /// <summary>
        /// From 1.
        /// </summary>
        int PitchEventNumberInGame { get; set; }

        InfieldDepth InfieldDepth { get; set; }

        InfieldAlignment InfieldAlignment { get; set; }

        OutfieldDepth OutfieldDepth { get; set; }

        OutfieldAlignment OutfieldAlignment { get; set; }

        bool IsFirstPitchEventInAtBat { get; }
        bool IsLastPitchEventInAtBatOrBeforePOAC { get; }
        bool IsLastPitchEventInAtBat { get; }

        RunnersOnBasesCollection StartRunnersOnBase { get; }

        RunnersOnBasesCollection EndRunnersOnBase { get; }

        AdvancedRunnerTagsCollection AdvancedRunnerTags { get; }

        IReadOnlyList<FielderAction> FielderActions { get; }

        FieldZone FieldZone { get; }

        FielderAction CatcherFielderAction { get; set; }

        ICollection<CustomTag> CustomTags { get; }

        HoldingRunner HoldingRunnerOn1B { get; set; }

        DefensiveAlignmentInfield DefensiveAlignmentInfield { get; set; }

        // In this event.
        int ErrorsCount { get; }

        // In this event.
        int RunnersLeftOnBase { get; }

        // --------------

        Pitch GetPreviousPitchInGame(GamePlayer pitcher, bool inclusive);

        /// <summary>
        /// startBase and endBase use the IReadOnlyBaseRunning numbering, where 0 is the batter.
        /// </summary>
        BaseRunning AddBaseRunning(IGamePlayerShift playerShift, int startBase, int endBase, BaseRunningType result);

        void ClearBaseRunnings();

        /// <summary>
        /// addToFielderActions defaults to true. Pass false to get a FielderAction that is not put
        /// in FielderActions.
        /// </summary>
        FielderAction AddFielderAction(IGamePlayerShift fielderShift, bool addToFielderActions = true);

        void SetFielderActions(IEnumerable<IFielderAction> fielders);

        /// <summary>
        /// scoreWithStats is optional and defaults to null.
        /// </summary>
        void UpdateScoreAndStatistics(ScoreAndStatistics scoreWithStats = null);

        // If the last pitch event of at bat was changed (including deleted), update related pitch events after it.
        void AutoFixNextPitchEventsAfterUpdate(IReadOnlyAtBatCount prevCountAfter, int prevOutsCountAfter, IReadOnlyDictionary<int, IReadOnlyGamePlayerShift> prevEndRunnersOnBase);

        // Calculate assists & putouts from field actions.
        void CalculatePutoutsAndAssists();

        // Based on BaseRunning and start run on base calculate end run on bases.
        void CalculateEndPlayersOnBase();

        void CalculatePickOffEventCount(bool isCatcherPickOffAttempt);

        // ---------------

        // Manually logged hit trajectory.
        HitTrajectory SessionHitTrajectory { get; }

        // Manually logged hit trajectory or estimated from columns: contact_angle, bearing_in_field, HitFallPositionY.
        HitTrajectory SessionHitTrajectoryAuto { get; }

        // Manually logged exit velocity.
        double SessionExitVelocity { get; }

        // Manually logged hit fall position.
        double SessionHitFallPositionX { get; }

        // Manually logged hit fall position.
        double SessionHitFallPositionY { get; }

        bool HasSessionHitFallPosition { get; }
    }

    public interface IPickOffEvent
        : IPitchEvent, IReadOnlyPickOffEvent, IComparable<IPickOffEvent>
    {
        /// <summary>
        /// Settable here, while IReadOnlyPickOffEvent exposes it read-only.
        /// </summary>
        int BaseIndex { get; set; }

        bool IsCatcher { get; set; }
    }

    #endregion

    /// <summary>
    /// Mutable flag shared by every read-only at-bat event through IReadOnlyAtBatEvent.
    /// </summary>
    public interface IAutoCreatableEvent
    {
        // If set to true, then the event can be removed (example: disabled leading to trailing events merge).
        bool IsAutomaticallyCreated { get; set; }
    }

    public interface IDatabaseIdEvent
    {
        /// <summary>
        /// Writable so the identifier can be assigned after the event is created.
        /// </summary>
        EntityId Id { get; set; }

        int EventNum { get; set; }
    }

    public interface IReadOnlyGameTeam
    {
        IReadOnlyGame Game { get; }

        Team Team { get; }

        GameTeamType GameTeamType { get; }
    }

    public interface IReadOnlyInning
        : IComparable<IReadOnlyInning>
    {
        IReadOnlyGame Game { get; }

        int DisplayIndex { get; }
    }

    public interface IReadOnlyInningHalf
        : IComparable<IReadOnlyInningHalf>
    {
        IReadOnlyInning Inning { get; }

        InningHalfKind Kind { get; }

        IReadOnlyGameTeam OffenseTeam { get; }

        IReadOnlyGameTeam DefenseTeam { get; }
    }

    public interface IReadOnlyAtBat
        : IComparable<IReadOnlyAtBat>
    {
        IReadOnlyInningHalf InningHalf { get; }

        int DisplayIndex { get; }

        HitTrajectory HitTrajectory { get; }

        AtBatResult Result { get; }

        double ExitVelocity { get; }

        double HitFallPositionX { get; }

        double HitFallPositionY { get; }

        double FieldPositionX { get; }

        double FieldPositionY { get; }

        int PitchesCount { get; }

        int EventsCount { get; }

        string PracticeSessionGroupId { get; }

        /// <summary>
        /// If GamePlayer is null, uses unknown.
        /// </summary>
        string BatterName { get; }

        /// <summary>
        /// Gets the PracticeSessionGroup by Id.
        /// </summary>
        /// <param name="groupId">The group identifier.</param>
        PracticeSessionGroup GetSessionGroupById(string groupId);

        /// <summary>
        /// The current pitcher.
        /// </summary>
        Player Pitcher { get; }

        /// <summary>
        /// Pitchers in this inning half. The current pitcher should be the last.
        /// </summary>
        IEnumerable<Player> InningHalfPitchers { get; }


        int GetCurrentAtBatIndexInInningHalf();
    }

    public interface IReadOnlyAtBatEvent : IComparable<IReadOnlyAtBatEvent>, IAutoCreatableEvent
    {
        IReadOnlyAtBat AtBat { get; }

        int AtBatEventIndex { get; }

        AtBatEventType AtBatEventType { get; }

        IReadOnlyGamePlayerShift PitcherShift { get; }

        IReadOnlyGamePlayerShift BatterShift { get; }

        IReadOnlyGamePlayerShift CatcherShift { get; }

        IReadOnlyScore ScoreBefore { get; }

        int OutsCountBefore { get; }

        IReadOnlyAtBatCount CountBefore { get; }

        IReadOnlyRunnersOnBases StartRunnersOnBase { get; }

        IReadOnlyRunnersOnBases EndRunnersOnBase { get; }

        IReadOnlyCollection<IReadOnlyBaseRunning> BaseRunnings { get; }
    }

    /// <summary>
    /// Read-only pick-off. It adds the pick-off type, target base and a catcher flag to the
    /// pitch-event data.
    /// </summary>
    public interface IReadOnlyPickOffEvent : IReadOnlyPitchEvent, IComparable<IReadOnlyPickOffEvent>
    {
        PickOffEventType PickOffType { get; }

        int BaseIndex { get; }

        bool IsCatcher { get; }
    }

    #region IPitch

    public interface IReadOnlyPitch : IReadOnlyPitchEvent, IComparable<IReadOnlyPitch>
    {
        int DisplayIndex { get; }

        PitchResult Result { get; }

        PitchResultModifier Modifier { get; }

        bool IsLastPitchInAtBat { get; }

        // Arrival speed in miles per hour.
        double Speed { get; }

        PitchType PitchType { get; }

        Hand PitchHand { get; }

        Hand BatHand { get; }

        BuntType BuntType { get; }

        SwingType SwingType { get; }

        /// <summary>
        /// 1 through 9 for in the strike zone. 11 through 19 for out of the strike zone.
        /// </summary>
        int Zone { get; }

        FieldZone FieldZone { get; }

        double SpinRate { get; }

        // MLB calls this `Extension`. We will avoid the word extension because it is extremely ambiguous.
        // This is the distance from the front of the pitching rubber (toe plate) to the release point of the pitch.
        double ExtensionFeet { get; }

        // (Alias: Spin Direction, Hours:Minutes)
        TimeSpan? Tilt { get; }

        double EffectiveSpeed { get; }

        double BreakInchesHorizontal { get; }

        double BreakInchesVertical { get; }

        double BreakInchesVerticalInduced { get; }

        /// <summary>
        /// Up-and-down angle at the moment of release from front of pitching rubber. Calculation method unspecified.
        /// </summary>
        double ReleaseVerticalAngle { get; }

        /// <summary>
        /// Left-and-right angle at the moment of release from front of pitching rubber. Calculation method unspecified.
        /// </summary>
        double ReleaseHorizontalAngle { get; }

        double SpinAxis { get; }

        double VerticalApproachAngle { get; }

        double HorizontalApproachAngle { get; }

        /// <summary>
        /// Common term for Release Point. This will be the exact height of the ball at the moment right hand leaves ball.
        /// Even though some minor release variance in vertical axis is possible, typically not intentionally changed.
        /// </summary>
        double ReleasePositionInchesVertical { get; }

        /// <summary>
        /// Common term for Release Point. This will be the 3D location (length, vertical, planar) of pitching arm slot at time of ball release.
        /// Unlike Release Vertical, significant change in horizontal likely indicates the pitcher has changed delivery method 
        /// (e.g. from over-hand to 3/4 or side-arm) which can be evidence of a mechanical flaw at least, or fatigue discomfort, or injury at worst.
        /// </summary>
        double ReleasePositionInchesHorizontal { get; }

        // In miles per hour.
        double PlateSpeedMph { get; }

        TimeSpan TimeToPlate { get; }

        // ----------------
        // Column value is NULL if the contact wasn't made with the ball => no HitTrajectory.

        bool HasPosition { get; }

        /// <summary>
        /// Horizontal position (Field X) in feet from home plate. 
        /// "x-axis" describes left/right position with positive/negative values to the right of home, facing the field.
        /// A value of 0 means on top of home plate and positive to the right of the Catcher facing the field.
        /// </summary>
        double PositionX { get; }

        /// <summary>
        /// Vertical position in feet from home plate. value 0 and positive. The vertical position value of 0 is on top of home plate.
        /// </summary>
        double PositionY { get; }

        HitQuality HitQuality { get; }

        TimeSpan CatcherPopTime { get; }

        // In miles per hour.
        double ExitSpeedMph { get; }

        double LaunchAngleDegrees { get; }

        double ExitDirectionAngle { get; }

        double ContactSpinRpm { get; }

        double BearingFeetHorizontal { get; }

        double ContactDistanceFeet { get; }

        double DistanceLastTracked { get; }

        TimeSpan BallHangTime { get; }
        // ----------------

        PitchExecution PitchExecution { get; }

        /// <summary>
        /// An array of zones rather than one value, so a pitch can record several intended zones.
        /// </summary>
        int[] IntendedPitchZones { get; }

        PracticeSwingResult SwingResult { get; }

        HitTrajectory SessionHitTrajectory { get; }

        string PracticeSessionGroupId { get; }

        // Manually logged hit fall position.
        double SessionHitFallPositionX { get; }

        // Manually logged hit fall position.
        double SessionHitFallPositionY { get; }

        bool HasSessionHitFallPosition { get; }
    }

    #endregion

    #region GamePlayerCollections

    /// <summary>
    /// Enumerates the lineup's player shifts. The two indexers look them up by batting order or by
    /// field position.
    /// </summary>
    public interface IGameTeamLineup : IEnumerable<IGamePlayerShift>
    {
        GameTeam GameTeam { get; }

        /// <summary>
        /// Indexed by batting order, which differs from the position indexer below that can return
        /// several shifts.
        /// </summary>
        IGamePlayerShift this[int batOrder] { get; }

        // Get all shifts for a given position.
        IEnumerable<IGamePlayerShift> this[FieldPosition position] { get; }
    }

    #endregion

    #region FieldingInfield
    public interface IFielderAction
    {
        IGamePlayerShiftInfo FielderShift { get; }

        FieldingErrors FielderErrors { get; }

        FieldingDirections FielderMovements { get; }

        FieldingExtraEfforts FielderExtraEfforts { get; }

        FieldingType FieldingType { get; }

        ThrowType ThrowTypes { get; }

        PickOffAttemptThrowType PickOffAttemptThrowType { get; }

        ThrowAccuracy ThrowAccuracies { get; }

        int ThrowToBase { get; }

        ReceiveType ReceiveTypes { get; }

        TaggedType TaggedType { get; set; }

        bool CutOff { get; set; }

        TouchAttributes TouchAttributes { get; set; }

        FieldPosition NearestLocation { get; set; }
    }

    public interface IReadOnlyFielder
    {
        IReadOnlyGamePlayer Fielder { get; }

        int TouchOrder { get; }

        FieldPosition PreviousFielderPosition { get; }

        FieldPosition NextFielderPosition { get; }

        RunnerLocation ThrowToBase { get; }

        ThrowAccuracy ThrowAccuracies { get; }

        ThrowType ThrowTypes { get; }

        FieldingType FieldingType { get; }

        FieldingDirections FieldingDirections { get; }

        FieldingExtraEfforts FieldingExtraEfforts { get; }
    }
    #endregion

    #region AtBatCounts

    /// <summary>
    /// Writable score. Set copies either two values or another score, and Clear resets it.
    /// </summary>
    public interface IScore
        : IReadOnlyScore, IEquatable<IReadOnlyScore>, IComparable<IReadOnlyScore>, IEquatable<IScore>, IComparable<IScore>
    {
        // Allow public setter.
        new int Home { get; set; }

        // Allow public setter.
        new int Away { get; set; }

        /// <summary>
        /// Argument order is away then home, the opposite of the Home and Away property order
        /// above.
        /// </summary>
        void Set(int away, int home);

        void Set(IReadOnlyScore source);

        void Clear();
    }

    public interface IReadOnlyScore : IEquatable<IReadOnlyScore>, IComparable<IReadOnlyScore>
    {
        /// <summary>
        /// Gives a team's score by GameTeamType, alongside the Home and Away properties.
        /// </summary>
        int this[GameTeamType teamType] { get; }

        int Home { get; } 

        int Away { get; }
    }

    public interface IReadOnlyAtBatCount : IEquatable<IReadOnlyAtBatCount>, IComparable<IReadOnlyAtBatCount>
    {
        int Balls { get; } // 0 to 4

        int Strikes { get; } // 0 to 3
    }
    #endregion

    #region Baserunning
    public interface IReadOnlyRunnersOnBases
    {
        IReadOnlyGamePlayerShift this[int baseNumber] { get; }

        IEnumerable<int> Bases { get; }

        int RunnersCount { get; }

        bool HasRunners { get; }

        bool IsEmpty { get; }

        IEnumerable<IReadOnlyGamePlayerShift> Runners { get; }
    }

    public interface IReadOnlyBaseRunning
    {
        /// <summary>
        /// 0 means batter, 1 is 1st base, 2 is 2nd base.
        /// </summary>
        int FromBase { get; }

        // Inclusive.
        int ToBase { get; }

        BaseRunningType Result { get; }

        // GamePlayer.
        IReadOnlyGamePlayer Runner { get; }
    }
    #endregion

    #region AttributeScope

    public interface IAttributeScope
    {
        /// <summary>
        /// TPitchEvent must be a reference type that implements IAtBatEvent. valueGetter reads the
        /// current value and valueSetter writes it on events of that type. applyAfter defaults to
        /// false.
        /// </summary>
        void SetAttributeValue<TPitchEvent, TValue>(IAtBatEvent atBatEvent, TValue value, Func<IAtBatEvent, TValue> valueGetter, Action<TPitchEvent, TValue> valueSetter, bool applyAfter = false) where TPitchEvent : class, IAtBatEvent;

        /// <summary>
        /// Returns another scope, so filters can be chained before SetAttributeValue is called.
        /// </summary>
        IAttributeScope Where<TPitchEvent>(Func<TPitchEvent, bool> predicate) where TPitchEvent : class, IAtBatEvent;
    }

    #endregion


    #region Game

    public interface IEventAnnotation : IReactiveObject
    {
        FlagReason FlagReason { get; set; }

        string Notes { get; set; }
    }

    public interface IReadOnlyPitcherAdvancedTags
    {
        IAtBatEvent Event { get; }

        ArmReleaseAngle ArmReleaseAngle { get; }

        MoundPosition MoundPosition { get; }

        PitcherLegKick PitcherLegKick { get; }

        /// <summary>
        /// Nullable, so null is a separate state from every PitchDelivery value.
        /// </summary>
        PitchDelivery? PitchDelivery { get; }
    }

    public interface IPitcherAdvancedTags : IReadOnlyPitcherAdvancedTags
    {
        new ArmReleaseAngle ArmReleaseAngle { get; set; }

        new MoundPosition MoundPosition { get; set; }

        new PitcherLegKick PitcherLegKick { get; set; }

        new PitchDelivery? PitchDelivery { get; set; }
    }

    public interface IReadOnlyBatterAdvancedTags
    {
        IAtBatEvent Event { get; }

        BatterHandsPosition BatterHandsPosition { get; }

        BatterLegKick BatterLegKick { get; }

        /// <summary>
        /// Nullable bool, so it has three states: true, false and null.
        /// </summary>
        bool? Stride { get; }
    }

    public interface IBatterAdvancedTags : IReadOnlyBatterAdvancedTags
    {
        new BatterHandsPosition BatterHandsPosition { get; set; }

        new BatterLegKick BatterLegKick { get; set; }

        new bool? Stride { get; set; }
    }

    public interface IReadOnlyCatcherAdvancedTags
    {
        IAtBatEvent Event { get; }

        /// <summary>
        /// Three-state value; null is distinct from false.
        /// </summary>
        bool? Blocks { get; }

        bool? Throws { get; }
    }

    public interface ICatcherAdvancedTags : IReadOnlyCatcherAdvancedTags
    {
        new bool? Blocks { get; set; }

        new bool? Throws { get; set; }
    }

    #endregion

    #region GameAssets

    public interface IEventAssetsCollection : IEnumerable<VideoAsset>
    {
        /// <summary>
        /// Indexed by asset type, so each type maps to at most one asset through this indexer.
        /// </summary>
        VideoAsset this[VideoAssetType assetType] { get; }

        VideoCameraAngle AsLoggedCameraAngle { get; set; }

        /// <summary>
        /// Every argument after angle is optional. Times and the raw file path default to null, and
        /// isTempAngle defaults to false.
        /// </summary>
        VideoClip AddClip(VideoAssetType assetType, VideoAngle angle, DateTime? startTimeUtc = null, DateTime? endTimeUtc = null, string localRawVideoFilePath = null, bool isTempAngle = false);

        /// <summary>
        /// Removes by asset type, not by asset instance.
        /// </summary>
        void Remove(VideoAssetType assetType);
    }

    #endregion

    #region LineupCollections

    /// <summary>
    /// Equality over shift info is declared here, so two shifts can be compared by value through
    /// this interface.
    /// </summary>
    public interface IGamePlayerShiftInfo : IGamePlayerInfo, IEquatable<IGamePlayerShiftInfo>
    {
        int BatOrder { get; }

        FieldPosition Position { get; }
    }

    public interface IReadOnlyGamePlayerShift : IGamePlayerShiftInfo
    {
        // GamePlayer instance.
        IReadOnlyGamePlayer GamePlayer { get; }
    }

    /// <summary>
    /// Narrows GamePlayer from the read-only interface to the concrete GamePlayer type.
    /// </summary>
    public interface IGamePlayerShift : IReadOnlyGamePlayerShift
    {
        // GamePlayer instance.
        new GamePlayer GamePlayer { get; }
    }

    public interface IReadOnlyGamePlayer
    {
        EntityId Id { get; }

        IReadOnlyGameTeam GameTeam { get; }

        Player Player { get; }

        int? Number { get; }

        FieldPosition RosterPosition { get; }
    }

    #endregion

    #region GameSetup

    /// <summary>
    /// Read-only logging options for a game. Nothing in this interface can change them.
    /// </summary>
    public interface IGameLoggingConfiguration
    {
        LoggingWorkflow LoggingWorkflow { get; }

        bool SupportsAdvancedTags { get; }

        bool AllowsIncompleteLineupOrNoLineScore { get; }

        bool AllowsDuplicateBatters { get; }

        bool ShouldAddExtraInningHalf2ndBaseRunner { get; }

        MeasureVelocity DefaultVelocityUnit { get; }
        
        bool IsPracticeGame { get; }

        bool AllowsDHBatsInsteadPositionChange { get; }
    }

    public interface IGamePlayerInfo
    {
        Player Player { get; }

        int? Number { get; }

        GameTeamType GameTeamType { get; }

        FieldPosition RosterPosition { get; }
    }

    #endregion

    #region Hands

    /// <summary>
    /// Internal, so this interface is usable only inside this assembly and is not part of the
    /// shared contract.
    /// </summary>
    internal interface IHandsEvent
    {
        Hand PitcherDefaultHand { get; }

        Hand BatterDefaultHand { get; }

        Hand PitchHand { get; }

        Hand BatHand { get; }

        void SetPitchHand(Hand value);
        void SetBatHand(Hand value);

        /// <summary>
        /// Returns a hand for the pitcher, separate from the PitcherDefaultHand value.
        /// </summary>
        Hand GetLastPitcherHand();
        Hand GetLastBatterHand();
    }

    #endregion

    #region Player Seasons

    /// <summary>
    /// Reactive list, so adding or removing seasons raises change notifications that subscribers
    /// can observe.
    /// </summary>
    public interface IPlayerSeasonsCollection : IReactiveList<PlayerSeason>
    {
        PlayerStatistics Average { get; }

        /// <summary>
        /// Creates the season entry for a season and team and returns it.
        /// </summary>
        PlayerSeason Add(Season season, Team team);

        PlayerSeasonId[] GetIds();
    }

    #endregion


    #region ThirdPartyData

    public interface IThirdPartyDataManager
    {
        Game Game { get; }

        /// <summary>
        /// CurrentEvent and NextEvent are read-only here and are set through CalculateCurrentEvent
        /// and ResetCurrentEvent.
        /// </summary>
        IAtBatEvent CurrentEvent { get; }

        IAtBatEvent NextEvent { get; }

        IEnumerable<IAtBatEvent> Events { get; }

        bool HasEvents { get; }

        /// <summary>
        /// Event count exposed apart from Events, so callers need not enumerate the sequence.
        /// </summary>
        int NumOfEvents { get; }

        bool IsEnabled { get; }

        /// <summary>
        /// Both arguments are optional. atBatEvent defaults to null and isValidationMode defaults
        /// to false.
        /// </summary>
        void CalculateCurrentEvent(IAtBatEvent atBatEvent = null, bool isValidationMode = false);

        void ResetCurrentEvent();
    }

    #endregion
}
