/*
 * Presents at-bats and their pitches as read-only multi-game views over the game model.
 * MultiGameAtBatWrapper keeps an AtBat, forwards most members to it and hands out its pitches as
 * MultiGameAtBatEventBaseWrapper objects. The generic event base classes forward event data from
 * their source and throw NotSupportedException from the setters they expose. Wrappers are built on
 * each read of InningHalf, AtBat, the indexers and the Pitches elements, so two reads give
 * distinct objects over the same source. PitchWrapperExtensions sets or clears single flags in an
 * event's DisabledState.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
 using Pelberia.Baseball.Model.Practice;
 using Pelberia.Common;

namespace Pelberia.Baseball.Model.MultiGame
{
    /// <summary>
    /// Extension methods that manage the DisabledState flags of an at-bat event through one shared
    /// private helper.
    /// </summary>
    public static class PitchWrapperExtensions
    {
        /// <summary>
        /// Returns the event's own IsDisabled value; DisabledState is not inspected here.
        /// </summary>
        public static bool IsDisabledAny(this IAtBatEventWrapper atBatEvent)
        {
            return atBatEvent.IsDisabled;
        }

        /// <summary>
        /// Sets the given flag with a bitwise OR when value is true and clears it with AND NOT when
        /// false, leaving all other bits of DisabledState as they were. Setting a flag that is
        /// already set, or clearing one that is already clear, changes nothing.
        /// </summary>
        private static void SetDisabledState(
            this IAtBatEventWrapper atBatEvent, AtBatEventDisabledState state, bool value)
        {
            if (value)
            {
                atBatEvent.DisabledState |= state;
            }
            else
            {
                atBatEvent.DisabledState &= ~state;
            }
        }

        /// <summary>
        /// Toggles only the VisualFilter flag, so a MultigameStats flag set by the sibling method
        /// keeps its state.
        /// </summary>
        public static void SetVisualFilterDisabledState(this IAtBatEventWrapper atBatEvent, bool value)
        {
            SetDisabledState(atBatEvent, AtBatEventDisabledState.VisualFilter, value);
        }

        /// <summary>
        /// Toggles only the MultigameStats flag, leaving VisualFilter as it was.
        /// </summary>
        public static void SetMultigameStatsDisabledState(this IAtBatEventWrapper atBatEvent, bool value)
        {
            SetDisabledState(atBatEvent, AtBatEventDisabledState.MultigameStats, value);
        }
    }


    /// <summary>
    /// Read-only multi-game view of one AtBat. Apart from Id and IsBaseball, its values come from
    /// the wrapped at-bat at the time they are read.
    /// </summary>
    public sealed class MultiGameAtBatWrapper :
        IMultiGameAtBat
    {
        /// <summary>
        /// The wrapped at-bat; set once in the constructor and read by the forwarding members.
        /// </summary>
        private readonly AtBat _source;

        /// <summary>
        /// Dereferences source at once, reading its Pitches, Id and IsBaseball() here, so it needs
        /// a non-null at-bat.
        /// </summary>
        internal MultiGameAtBatWrapper(AtBat source)
        {
            _source = source;
            // Pitches is zero-based but reads the at-bat's indexer with i + 1, so Pitches[0] wraps
            // source[1] and Pitches[2] wraps source[3]. Enumeration instead converts
            // source.Pitches item by item, and Count comes from source.Pitches.
            Pitches = new MultiGameCollectionWrapper<Pitch, MultiGameAtBatEventBaseWrapper>(
                source.Pitches, i => new MultiGameAtBatEventBaseWrapper(source[i + 1]), p => new MultiGameAtBatEventBaseWrapper(p));
            
            // Id is captured here once, while the other forwarding members read _source on every
            // call.
            Id = source.Id;
            IsBaseball = source.IsBaseball();
        }

        // indexer by source index
        public MultiGameAtBatEventBaseWrapper this[int pitchNumber] => new MultiGameAtBatEventBaseWrapper(_source[pitchNumber]);

        
        /// <summary>
        /// Each index or enumeration of this list builds new wrapper objects; none are cached.
        /// </summary>
        public IReadOnlyList<MultiGameAtBatEventBaseWrapper> Pitches { get; }

        /// <summary>
        /// Exposes the same newly built inning-half wrapper as InningHalf, under the read-only
        /// interface.
        /// </summary>
        IReadOnlyInningHalf IReadOnlyAtBat.InningHalf => InningHalf;
        public int DisplayIndex => _source.DisplayIndex;

        public HitTrajectory HitTrajectory => _source.HitTrajectory;

        public HitTrajectory HitTrajectoryAuto => _source.HitTrajectoryAuto;

        public AtBatResult Result => _source.Result;

        public double ExitVelocity => _source.ExitVelocity;

        public double HitFallPositionX => _source.HitFallPositionX;

        public double HitFallPositionY => _source.HitFallPositionY;

        public double FieldPositionX => _source.FieldPositionX;

        public double FieldPositionY => _source.FieldPositionY;

        public int RunsBattedIn => _source.RunsBattedIn;

        /// <summary>
        /// Builds a new MultiGameInningHalfWrapper over the at-bat's current inning half on each
        /// read.
        /// </summary>
        public IMultiGameInningHalf InningHalf => new MultiGameInningHalfWrapper(_source.InningHalf);

        /// <summary>
        /// Both this and EventsCount equal the number of items in the at-bat's Pitches collection.
        /// </summary>
        public int PitchesCount => Pitches.Count;

        public int EventsCount => Pitches.Count;

        public string PracticeSessionGroupId => _source.PracticeSessionGroupId;

        public string BatterName => _source.BatterName;

        public PracticeSessionGroup GetSessionGroupById(string groupId) => _source.GetSessionGroupById(groupId);

        public Player Pitcher => _source.Pitcher;

        public IEnumerable<Player> InningHalfPitchers => _source.InningHalfPitchers;

        public EntityId Id { get; }

        /// <summary>
        /// Copied from the source in the constructor.
        /// </summary>
        public bool IsBaseball { get; }

        public int GetCurrentAtBatIndexInInningHalf()
        {
            return _source.GetCurrentAtBatIndexInInningHalf();
        }

        /// <summary>
        /// Lets any AtBat be used where this wrapper is expected; each conversion creates a new
        /// wrapper.
        /// </summary>
        public static implicit operator MultiGameAtBatWrapper(AtBat source) => new MultiGameAtBatWrapper(source);

        #region Comparer

        /// <summary>
        /// Both overloads use AtBat.Comparer, so ordering against a plain at-bat and against
        /// another wrapper follows one rule.
        /// </summary>
        public int CompareTo(IReadOnlyAtBat other) => AtBat.Comparer.Compare(this, other);

        public int CompareTo(IMultiGameAtBat other) => AtBat.Comparer.Compare(this, other);


        #endregion Comparer
    }


    /// <summary>
    /// Base of the event wrappers: holds the source event and forwards the shared at-bat event
    /// data. TSource fixes which event type a derived wrapper accepts.
    /// </summary>
    public abstract class MultiGameAtBatEventBaseWrapper<TSource> : IMultiGameAtBatEventBase
        where TSource : IAtBatEvent

    {
        /// <summary>
        /// Protected so derived wrappers can read further members from the same source event.
        /// </summary>
        protected readonly TSource _source;

        protected MultiGameAtBatEventBaseWrapper(TSource source)
        {
            _source = source;
        }

        public bool IsAutomaticallyCreated
        {
            get => _source.IsAutomaticallyCreated;
            // Always throws, so the wrapper cannot change this flag.
            set => throw new System.NotSupportedException();
        }

        public int AtBatEventIndex => _source.AtBatEventIndex;
        public AtBatEventType AtBatEventType => _source.AtBatEventType;
        public IReadOnlyScore ScoreBefore => _source.ScoreBefore;
        public int OutsCountBefore => _source.OutsCountBefore;
        public IReadOnlyAtBatCount CountBefore => _source.CountBefore;
        public IReadOnlyRunnersOnBases StartRunnersOnBase => _source.StartRunnersOnBase;
        public IReadOnlyRunnersOnBases EndRunnersOnBase => _source.EndRunnersOnBase;

        /// <summary>
        /// The read-only interface gets the source's own at-bat, while the public AtBat below
        /// returns a wrapper around it.
        /// </summary>
        IReadOnlyAtBat IReadOnlyAtBatEvent.AtBat => _source.AtBat;
        public IReadOnlyGamePlayerShift PitcherShift => _source.PitcherShift;
        public IReadOnlyGamePlayerShift BatterShift => _source.BatterShift;
        public IReadOnlyGamePlayerShift CatcherShift => _source.CatcherShift;

        public IReadOnlyCollection<IReadOnlyBaseRunning> BaseRunnings => _source.BaseRunnings;

        /// <summary>
        /// Builds a new at-bat wrapper on each read, so reading it repeatedly gives distinct
        /// objects.
        /// </summary>
        public IMultiGameAtBat AtBat => new MultiGameAtBatWrapper(_source.AtBat);

        #region Comparer

        /// <summary>
        /// Both overloads order events with AtBatEventBase.Comparer, the same comparer the derived
        /// wrappers use.
        /// </summary>
        public int CompareTo(IReadOnlyAtBatEvent other) => AtBatEventBase.Comparer.Compare(this, other);

        public int CompareTo(IMultiGameAtBatEventBase other) => AtBatEventBase.Comparer.Compare(this, other);


        #endregion Comparer
    }

    /// <summary>
    /// Adds the video assets of the source event on top of the base event wrapper.
    /// </summary>
    public abstract class MultiGameAtBatVideoEventBaseWrapper<TSource> : MultiGameAtBatEventBaseWrapper<TSource>,
                                                                         IMultiGameAtBatVideoEventBase
        where TSource : IAtBatVideoEvent

    {
        protected MultiGameAtBatVideoEventBaseWrapper(TSource source) : base(source)
        {
        }

        public IEventAssetsCollection Assets => _source.Assets;

        #region Comparer

        public int CompareTo(IReadOnlyAtBatVideoEvent other) => AtBatEventBase.Comparer.Compare(this, other);

        public int CompareTo(IMultiGameAtBatVideoEventBase other) => AtBatEventBase.Comparer.Compare(this, other);


        #endregion Comparer
    }

    /// <summary>
    /// The wrapper of one pitch of an at-bat, as the at-bat wrapper lists them.
    /// </summary>
    public sealed class MultiGameAtBatEventBaseWrapper : MultiGameAtBatVideoEventBaseWrapper<Pitch>, IMultiGameAtBatEvent
    {
        /// <summary>
        /// Public, unlike the base constructors, so MultiGameAtBatWrapper and its Pitches delegates
        /// can build one directly from a Pitch.
        /// </summary>
        public MultiGameAtBatEventBaseWrapper(Pitch source) : base(source)
        {
        }

        public EntityId Id
        {
            get => _source.Id;
            // Always throws, so the wrapper cannot change the identifier.
            set => throw new System.NotSupportedException();
        }

        public int EventNum
        {
            get => _source.EventNum;
            // Throws like the Id setter, so the event number cannot be changed through the
            // wrapper.
            set => throw new System.NotSupportedException();
        }

        public int TotalPitcherPitchesAfter => _source.TotalPitcherPitchesAfter;

        /// <summary>
        /// Away score minus home score before this pitch.
        /// </summary>
        public int ScoreDiff => _source.ScoreBefore.Away - _source.ScoreBefore.Home;

        /// <summary>
        /// Each fielder is wrapped with its neighbours in the chain of fielder actions.
        /// </summary>
        public IEnumerable<IReadOnlyFielder> Fielders
        {
            // Pairs each fielder action with its neighbours. With actions A, B and C, A gets
            // (null, B), B gets (A, C) and C gets (B, null), and their TouchOrder becomes 1, 2 and
            // 3.
            get
            {
                var actions = _source.FielderActions;
                // Select is deferred, so the wrappers are built when the result is enumerated, and
                // built anew on each enumeration. An empty action list gives an empty sequence.
                return actions.Select((fa, i) => new ReadOnlyFielderWrapper(fa, i,
                    i > 0 ? actions[i - 1] : null, i < actions.Count - 1 ? actions[i + 1] : null));
            }
        }

        /// <summary>
        /// The three role tags are read through the pitch's AdvancedTags on each call.
        /// </summary>
        public IReadOnlyPitcherAdvancedTags PitcherInfo => _source.AdvancedTags.Pitcher;

        public IReadOnlyBatterAdvancedTags BatterInfo => _source.AdvancedTags.Batter;

        public IReadOnlyCatcherAdvancedTags CatcherInfo => _source.AdvancedTags.Catcher;

        /// <summary>
        /// Like the members before it, each of these properties reads the pitch at the time it is
        /// called and has no setter.
        /// </summary>
        public int DisplayIndex => _source.DisplayIndex;
        public PitchResult Result => _source.Result;
        public PitchResultModifier Modifier => _source.Modifier;
        public bool IsLastPitchInAtBat => _source.IsLastPitchInAtBat;
        public double Speed => _source.Speed;
        public PitchType PitchType => _source.PitchType;
        public Hand PitchHand => _source.PitchHand;
        public Hand BatHand => _source.BatHand;
        public BuntType BuntType => _source.BuntType;
        public SwingType SwingType => _source.SwingType;
        public int Zone => _source.Zone;
        public FieldZone FieldZone => _source.FieldZone;
        public double SpinRate => _source.SpinRate;
        public double ExtensionFeet => _source.ExtensionFeet;
        public TimeSpan? Tilt => _source.Tilt;
        public double EffectiveSpeed => _source.EffectiveSpeed;
        public double BreakInchesHorizontal => _source.BreakInchesHorizontal;
        public double BreakInchesVertical => _source.BreakInchesVertical;
        public double BreakInchesVerticalInduced => _source.BreakInchesVerticalInduced;
        public double ReleaseVerticalAngle => _source.ReleaseVerticalAngle;
        public double ReleaseHorizontalAngle => _source.ReleaseHorizontalAngle;
        public double SpinAxis => _source.SpinAxis;
        public double VerticalApproachAngle => _source.VerticalApproachAngle;
        public double HorizontalApproachAngle => _source.HorizontalApproachAngle;
        public double ReleasePositionInchesVertical => _source.ReleasePositionInchesVertical;
        public double ReleasePositionInchesHorizontal => _source.ReleasePositionInchesHorizontal;
        public double PlateSpeedMph => _source.PlateSpeedMph;
        public TimeSpan TimeToPlate => _source.TimeToPlate;
        public bool HasPosition => _source.HasPosition;
        public double PositionX => _source.PositionX;
        public double PositionY => _source.PositionY;
        public HitQuality HitQuality => _source.HitQuality;
        public TimeSpan CatcherPopTime => _source.CatcherPopTime;
        public double ExitSpeedMph => _source.ExitSpeedMph;
        public double LaunchAngleDegrees => _source.LaunchAngleDegrees;
        public double ExitDirectionAngle => _source.ExitDirectionAngle;
        public double ContactSpinRpm => _source.ContactSpinRpm;
        public double BearingFeetHorizontal => _source.BearingFeetHorizontal;
        public double ContactDistanceFeet => _source.ContactDistanceFeet;
        public double DistanceLastTracked => _source.DistanceLastTracked;
        public TimeSpan BallHangTime => _source.BallHangTime;
        public PitchExecution PitchExecution => _source.PitchExecution;
        public int[] IntendedPitchZones => _source.IntendedPitchZones;
        public PracticeSwingResult SwingResult => _source.SwingResult;
        public HitTrajectory SessionHitTrajectory => _source.SessionHitTrajectory;
        public string PracticeSessionGroupId => _source.PracticeSessionGroupId;
        public double SessionHitFallPositionX => _source.SessionHitFallPositionX;
        public double SessionHitFallPositionY => _source.SessionHitFallPositionY;
        public bool HasSessionHitFallPosition => _source.HasSessionHitFallPosition;

        #region Comparer

        /// <summary>
        /// All four overloads use AtBatEventBase.Comparer, so a pitch wrapper orders against plain
        /// pitches, events and other wrappers by one rule.
        /// </summary>
        public int CompareTo(IReadOnlyPitchEvent other) => AtBatEventBase.Comparer.Compare(this, other);

        public int CompareTo(IReadOnlyPitch other) => AtBatEventBase.Comparer.Compare(this, other);

        public int CompareTo(IMultiGameEventBase other) => AtBatEventBase.Comparer.Compare(this, other);

        public int CompareTo(IMultiGameAtBatEvent other) => AtBatEventBase.Comparer.Compare(this, other);

        #endregion Comparer
    }

    /// <summary>
    /// Presents a source collection as a read-only list through two delegates. One builds the
    /// element for an index, the other converts each source item during enumeration, and Count
    /// comes from the source.
    /// </summary>
    [System.Obsolete("Use indexers instead.")]
    internal sealed class MultiGameCollectionWrapper<TSource, TElement> :
        IReadOnlyList<TElement>

    {
        private readonly IReadOnlyCollection<TSource> _collection;
        /// <summary>
        /// Builds the element for an index; index bounds are left to this delegate.
        /// </summary>
        private readonly System.Func<int, TElement> _selectorByIndex;
        private readonly System.Func<TSource, TElement> _converter;

        internal MultiGameCollectionWrapper(IReadOnlyCollection<TSource> collection,
                                            System.Func<int, TElement> selectorByIndex,
                                            System.Func<TSource, TElement> converter)
        {
            _collection = collection;
            _selectorByIndex = selectorByIndex;
            _converter = converter;
        }

        /// <summary>
        /// Calls the index delegate on each access, so repeated reads of one index give new
        /// elements when the delegate creates them.
        /// </summary>
        public TElement this[int index] => _selectorByIndex(index);

        public int Count => _collection.Count;

        /// <summary>
        /// Deferred: items are converted as the enumerator advances, and a new enumeration converts
        /// them again.
        /// </summary>
        public IEnumerator<TElement> GetEnumerator() => _collection.Select(_converter).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
