/*
 * Models one pitch-level event inside a multi-game at bat. It carries the pitch, hit, tracking and
 * practice-session measurements, the fielders who touched the ball, and advanced tags for the
 * pitcher, batter and catcher. The constructor records only the at bat, the event index and the
 * display position. One of the two BuildEventDetails overloads then fills the rest: one reads a
 * game event entity and the other a practice event entity, each calling the base build first. Many
 * measurement properties are not assigned in this class and keep their defaults until set through
 * their setters. Ordering uses DisplayIndex directly or the shared AtBatEventBase comparer.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model.Games;

#endregion

namespace Pelberia.Baseball.Model.MultiGame
{
    #region Usings

    #endregion

    internal abstract class MultiGameEvent : MultiGameAtBatVideoEventBase, IMultiGameAtBatEvent
    {
        #region Statics

        /// <summary>
        /// Tolerance below which a fall-position coordinate counts as zero in
        /// HasSessionHitFallPosition.
        /// </summary>
        private const double FloatingPointPrecision = 0.001;

        #endregion

        #region Locals

        /// <summary>
        /// Filled by the BuildEventDetails overloads with AddRange and never cleared, so each build
        /// call appends to what is already there.
        /// </summary>
        private readonly List<ReadOnlyFielder> _fielders = new List<ReadOnlyFielder>();
        /// <summary>
        /// Null until a BuildEventDetails overload runs. Each overload then wraps the entity's info
        /// without a null check, unlike the hand lookups that follow it.
        /// </summary>
        private IReadOnlyPitcherAdvancedTags         _pitcherInfo;
        private IReadOnlyBatterAdvancedTags      _batterInfo;
        private IReadOnlyCatcherAdvancedTags      _catcherInfo;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// pitchNumberInAtBat becomes DisplayIndex, the value that two of the CompareTo overloads
        /// subtract.
        /// </summary>
        internal MultiGameEvent(MultiGameAtBat ab, int atBatEventIndex, int pitchNumberInAtBat) : base(ab, atBatEventIndex)
        {
            this.DisplayIndex = pitchNumberInAtBat;
        }

        #endregion

        #region interface IReadOnlyAtBatEvent

        public int DisplayIndex { get; }

        /// <summary>
        /// Set from the entity's EventNumInGame during either build overload.
        /// </summary>
        public int EventNum { get; set; }

        public EntityId Id { get; set; }

        #endregion


        #region interface IReadOnlyFielderEvent

        /// <summary>
        /// Returns the backing list itself, typed as IEnumerable, so it reflects every later
        /// AddRange.
        /// </summary>
        public IEnumerable<IReadOnlyFielder> Fielders => this._fielders;

        public IReadOnlyPitcherAdvancedTags PitcherInfo => _pitcherInfo;

        public IReadOnlyBatterAdvancedTags BatterInfo => _batterInfo;
     
        public IReadOnlyCatcherAdvancedTags CatcherInfo => _catcherInfo;

        #endregion



        public PitchResult Result { get; internal set; }

        public PitchResultModifier Modifier { get; internal set; }

        public bool IsLastPitchInAtBat { get; internal set; }

        public double Speed { get; internal set; }

        public PitchType PitchType { get; internal set; }

        public Hand PitchHand { get; internal set; }

        public Hand BatHand { get; internal set; }

        public BuntType BuntType { get; internal set; }

        public int Zone { get; internal set; }

        public FieldZone FieldZone { get; internal set; }

        public double SpinRate { get; set; }

        public double ExtensionFeet { get; set; }

        public TimeSpan? Tilt { get; set; }

        public double EffectiveSpeed { get; set; }

        public double BreakInchesHorizontal { get; set; }

        public double BreakInchesVertical { get; set; }

        public double BreakInchesVerticalInduced { get; set; }

        public double ReleaseVerticalAngle { get; set; }

        public double ReleaseHorizontalAngle { get; set; }

        public double SpinAxis { get; set; }

        public double VerticalApproachAngle { get; set; }

        public double HorizontalApproachAngle { get; set; }

        public double ReleasePositionInchesVertical { get; set; }

        public double ReleasePositionInchesHorizontal { get; set; }

        public double PlateSpeedMph { get; set; }

        public TimeSpan TimeToPlate { get; set; }

        public SwingType SwingType { get; internal set; }

        /// <summary>
        /// Delegates the decision to Pitch.CheckHasPosition, passing this event.
        /// </summary>
        public bool HasPosition => Pelberia.Baseball.Model.Games.Pitch.CheckHasPosition(this);

        public double PositionX { get; internal set; }

        public double PositionY { get; internal set; }

        public HitQuality HitQuality { get; internal set; }

        public TimeSpan CatcherPopTime { get; set; }

        public double ExitSpeedMph { get; set; }

        public double LaunchAngleDegrees { get; set; }

        public double ExitDirectionAngle { get; set; }

        public double ContactSpinRpm { get; set; }

        public double BearingFeetHorizontal { get; set; }

        public double DistanceLastTracked { get; set; }

        public double ContactDistanceFeet { get; set; }

        public TimeSpan BallHangTime { get; set; }

        public PitchExecution PitchExecution { get; internal set; }

        public int[] IntendedPitchZones { get; internal set; }

        public PracticeSwingResult SwingResult { get; internal set; }

        public HitTrajectory SessionHitTrajectory { get; internal set; }

        public string PracticeSessionGroupId { get; private set; }

        public double SessionHitFallPositionX { get; internal set; }

        public double SessionHitFallPositionY { get; internal set; }
        
        /// <summary>
        /// Derived rather than stored, hence excluded from JSON. A point counts as present when
        /// either coordinate's magnitude exceeds 0.001: (0.0005, -0.0008) gives false and (0.002,
        /// 0) gives true, so a fall point exactly at the origin reads as absent.
        /// </summary>
        [JsonIgnore]
        public bool HasSessionHitFallPosition => Math.Abs(this.SessionHitFallPositionX) > FloatingPointPrecision || Math.Abs(this.SessionHitFallPositionY) > FloatingPointPrecision;

        /// <summary>
        /// Not assigned in this class, so it stays 0 unless a derived class sets it.
        /// </summary>
        public int TotalPitcherPitchesAfter { get; protected set; }

        public int ScoreDiff { get; protected set; }

        #region IComparable

        /// <summary>
        /// Returns the difference of display positions, so its sign gives the order: this at 2
        /// against other at 5 returns -3, meaning this comes first.
        /// </summary>
        public int CompareTo(IReadOnlyPitch other)
        {
            return this.DisplayIndex - other.DisplayIndex;
        }

        public int CompareTo(IMultiGameAtBatEvent other)
        {
            return this.DisplayIndex - other.DisplayIndex;
        }

        /// <summary>
        /// Against the broader event interfaces, ordering is delegated to the shared
        /// AtBatEventBase.Comparer rather than DisplayIndex.
        /// </summary>
        public int CompareTo(IReadOnlyPitchEvent other)
        {
            return AtBatEventBase.Comparer.Compare(this, other);
        }

        public int CompareTo(IMultiGameEventBase other)
        {
            return AtBatEventBase.Comparer.Compare(this, other);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Game-event path, which runs the base build first and forwards includeTrackManFields
        /// unchanged.
        /// </summary>
        internal override void BuildEventDetails(BatballEventEntity dbEvent, bool includeTrackManFields = true)
        {
            base.BuildEventDetails(dbEvent, includeTrackManFields);
            this.Id = ModelBuilder.BuildEntityId(dbEvent);
            this.EventNum = dbEvent.EventNumInGame;

            // Touches that are null or have no fielder are skipped. Each remaining fielder is
            // resolved through the defense team of this at bat's inning half, so that half and its
            // team must already be reachable.
            if (dbEvent.Touches != null)
            {
                _fielders.AddRange(
                    dbEvent.Touches.Where(t => t?.Fielder != null).Select(t => new ReadOnlyFielder(this.AtBat.InningHalf.DefenseTeam.GetOrCreatePlayer(t.Fielder), t))
                );
            }

            _pitcherInfo = new PitcherAdvancedTags(dbEvent.PitcherInfo);
            _batterInfo = new BatterAdvanceTags(dbEvent.BatterInfo);
            _catcherInfo = new CatcherAdvanceTags(dbEvent.CatcherInfo);

            // With no pitch on the entity, ScoreDiff keeps its current value, which is 0 for a new
            // event.
            if (dbEvent.Pitch != null)
                this.ScoreDiff = dbEvent.Pitch.Score;
            // Hands are set only when the side info exists; otherwise PitchHand and BatHand keep
            // their current values.
            if (dbEvent.PitcherInfo != null)
                this.PitchHand = dbEvent.PitcherInfo.PitchingSide.ConvertHand();
            if (dbEvent.BatterInfo != null)
                this.BatHand = dbEvent.BatterInfo.BattingSide.ConvertHand();
        }

        /// <summary>
        /// Practice-session path. It mirrors the game overload and also records the workout group
        /// id; it has no TrackMan flag to forward.
        /// </summary>
        internal override void BuildEventDetails(PracticeEventEntity dbSessionEvent)
        {
            base.BuildEventDetails(dbSessionEvent);
            this.Id = ModelBuilder.BuildEntityId(dbSessionEvent);
            this.PracticeSessionGroupId = dbSessionEvent.TrainingWorkoutGroupId;
            this.EventNum = dbSessionEvent.EventNumInGame;

            if (dbSessionEvent.Touches != null)
            {
                _fielders.AddRange(
                    dbSessionEvent.Touches.Where(t => t?.Fielder != null)
                                                            .Select(t => new ReadOnlyFielder(this.AtBat.InningHalf.DefenseTeam.GetOrCreatePlayer(t.Fielder), t))
                );
            }

            _pitcherInfo = new PitcherAdvancedTags(dbSessionEvent.PitcherInfo);
            _batterInfo = new BatterAdvanceTags(dbSessionEvent.BatterInfo);
            _catcherInfo = new CatcherAdvanceTags(dbSessionEvent.CatcherInfo);

            if (dbSessionEvent.Pitch != null)
                this.ScoreDiff = dbSessionEvent.Pitch.Score;
            if (dbSessionEvent.PitcherInfo != null)
                this.PitchHand = dbSessionEvent.PitcherInfo.PitchingSide.ConvertHand();
            if (dbSessionEvent.BatterInfo != null)
                this.BatHand = dbSessionEvent.BatterInfo.BattingSide.ConvertHand();
        }

        #endregion
    }
}
