/*
 * Models one at-bat as an ordered list of events plus summary fields filled in from source
 * records. The at-bat is created inside its inning half. The Add methods append events, and the
 * Build methods fold source event and contact data into Result, trajectory, RBI, exit velocity and
 * field positions. Pitcher, batter name, session group and pitcher bat order come from the first
 * appended event, so the first Add call fixes them. Comparison goes through the shared AtBat
 * comparer, so this type sorts alongside other at-bat implementations.
 */
using Pelberia.Baseball.DataContracts;
namespace Pelberia.Baseball.Model.MultiGame;

using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;

internal sealed class MultiGameAtBat : IMultiGameAtBat, IReadOnlyAtBat, System.IComparable<IReadOnlyAtBat>, System.IComparable<IMultiGameAtBat>
{
    /// <summary>
    /// Events are kept in the order the Add methods were called, and every count and first-event
    /// lookup reads this list.
    /// </summary>
    private readonly List<IMultiGameAtBatEvent> _events = new List<IMultiGameAtBatEvent>();

    internal MultiGameAtBat(string atBatId, MultiGameInningHalf half, int displayIndex)
    {
        this.InningHalf = half;
        this.DisplayIndex = displayIndex;
        this.Id = new EntityId(atBatId);
    }

    internal MultiGameInningHalf InningHalf { get; }

    /// <summary>
    /// Joins the inning half's abbreviation and DisplayIndex, so DisplayIndex 4 appends ".4" to the
    /// half's abbreviation.
    /// </summary>
    internal string Abbreviation => $"{this.InningHalf.Abbreviation}.{this.DisplayIndex}";

    IReadOnlyInningHalf IReadOnlyAtBat.InningHalf => this.InningHalf;

    IMultiGameInningHalf IMultiGameAtBat.InningHalf => this.InningHalf;

    /// <summary>
    /// At-bat order in Inning
    /// </summary>
    public int DisplayIndex { get; }

    public Pelberia.Baseball.Model.Games.HitTrajectory HitTrajectory { get; private set; }

    /// <summary>
    /// TrackMan
    /// </summary>
    public Pelberia.Baseball.Model.Games.HitTrajectory HitTrajectoryAuto { get; private set; }

    public AtBatResult Result { get; private set; }
    public int RunsBattedIn { get; private set; }
    public double ExitVelocity { get; private set; }
    public double HitFallPositionX { get; private set; }
    public double HitFallPositionY { get; private set; }
    public double FieldPositionX { get; private set; }
    public double FieldPositionY { get; private set; }

    /// <summary>
    /// Counts only Pitch events, so balks, pick-offs, walks and other kinds in the list are
    /// excluded.
    /// </summary>
    public int PitchesCount => this._events.Count(e => e.AtBatEventType == AtBatEventType.Pitch);

    /// <summary>
    /// Uses the bat order of the first event's pitcher shift, or -1 when there is no event or no
    /// pitcher shift, and groups at-bats by pitcher.
    /// </summary>
    private int PitcherBatOrder => this._events.FirstOrDefault()?.PitcherShift?.BatOrder ?? -1;

    public int EventsCount => this._events.Count;
    /// <summary>
    /// Like BatterName and Pitcher, this reads only the first event, so a null there gives null
    /// even when later events carry a value.
    /// </summary>
    public string PracticeSessionGroupId => 
        this._events.FirstOrDefault()?.PracticeSessionGroupId;

    public string BatterName =>
        this._events.FirstOrDefault()?.BatterShift?.Player?.FullName;

    public PracticeSessionGroup GetSessionGroupById(string groupId)
    {
        MultiGameGame multiGameGame = this.InningHalf.Inning.Game;
        // Session groups are looked up only for root practice sessions, and any other session type
        // yields null.
        if (multiGameGame.SessionType != Pelberia.Baseball.Model.Practice.PracticeSessionType.Root)
        {
            return null;
        }

        return multiGameGame.SessionGroups.FirstOrDefault(g => g.Id == (EntityId)groupId);
    }

    public Player Pitcher =>
        this._events.FirstOrDefault()?.PitcherShift?.Player;

    /// <summary>
    /// Spans every pitch event in the whole inning half, not just this at-bat, and Distinct removes
    /// repeat pitchers.
    /// </summary>
    public IEnumerable<Player> InningHalfPitchers =>
        this.InningHalf.Events.Where(e => e.AtBatEventType == AtBatEventType.Pitch).Select(x => x.PitcherShift.Player).Distinct();

    internal IEnumerable<IMultiGameAtBatEvent> Events => this._events;

    /// <summary>
    /// Each Add method creates an event bound to this at-bat and appends it, so call order becomes
    /// event order.
    /// </summary>
    internal MultiGamePitch AddPitch(int atBatEventIndex, int pitchNumberInAtBat)
    {
        var ev = new MultiGamePitch(this, atBatEventIndex, pitchNumberInAtBat);
        this._events.Add(ev);
        return ev;
    }

    internal MultiGamePickOffEvent AddPickOffEvent(int atBatEventIndex)
    {
        var ev = new MultiGamePickOffEvent(this, atBatEventIndex);
        this._events.Add(ev);
        return ev;
    }

    internal MultiGameBalk AddBalk(int atBatEventIndex, int pitchNumberInAtBat)
    {
        var ev = new MultiGameBalk(this, atBatEventIndex, pitchNumberInAtBat);
        this._events.Add(ev);
        return ev;
    }

    internal MultiGameIntentionalWalk AddIntentionalWalk(int atBatEventIndex, int pitchNumberInAtBat)
    {
        var ev = new MultiGameIntentionalWalk(this, atBatEventIndex, pitchNumberInAtBat);
        this._events.Add(ev);
        return ev;
    }

    internal MultiGameRunnerLeftEarly AddRunnerLeftEarly(int atBatEventIndex, int pitchNumberInAtBat)
    {
        var ev = new MultiGameRunnerLeftEarly(this, atBatEventIndex, pitchNumberInAtBat);
        this._events.Add(ev);
        return ev;
    }

    internal MultiGameChallenge AddChallenge(int atBatEventIndex, int pitchNumberInAtBat)
    {
        var ev = new MultiGameChallenge(this, atBatEventIndex, pitchNumberInAtBat);
        this._events.Add(ev);
        return ev;
    }

    internal MultiGameInterruptionOfPlay AddInterruptionOfPlay(int atBatEventIndex, int pitchNumberInAtBat)
    {
        var ev = new MultiGameInterruptionOfPlay(this, atBatEventIndex, pitchNumberInAtBat);
        this._events.Add(ev);
        return ev;
    }

    internal MultiGameOther AddOther(int atBatEventIndex, int pitchNumberInAtBat)
    {
        var ev = new MultiGameOther(this, atBatEventIndex, pitchNumberInAtBat);
        this._events.Add(ev);
        return ev;
    }

    public int GetCurrentAtBatIndexInInningHalf()
    {
        // Gives the position of this at-bat among the half's at-bats that share its pitcher bat
        // order, sorted by DisplayIndex. For example, with at-bats 1, 2 and 3 where 1 and 3 share
        // bat order 5, at-bat 3 gets index 1. At-bats without events all share -1 and are grouped
        // together.
        return this.InningHalf.AtBats
            .Where(x => x.PitcherBatOrder == this.PitcherBatOrder)
            .OrderBy(x => x.DisplayIndex)
            .ToArray()
            .IndexOf(this);
    }

    /// <summary>
    /// Builds the dot position where the ball landed on the field.
    /// </summary>
    /// <param name="dbContact">
    /// Contact with the fielding and landing locations
    /// </param>
    internal void BuildLandingLocation(bool isBaseball, Contact dbContact)
    {
        if (dbContact == null)
        {
            return;
        }

        // A pair is converted only when one axis is positive, so (0, 0) or negative-only pairs
        // count as missing and the earlier fielding position stays.
        if (dbContact.FieldingLocationX > 0 || dbContact.FieldingLocationY > 0)
        {
            CoordinatesHelper.Field.FromMLB(isBaseball, dbContact.FieldingLocationX, dbContact.FieldingLocationY, out double fieldX, out double fieldY);
            this.FieldPositionX = fieldX;
            this.FieldPositionY = fieldY;
        }

        // The landing spot follows the same rule and is converted on its own, so either pair can
        // be present without the other.
        if (dbContact.LandingLocationX > 0 || dbContact.LandingLocationY > 0)
        {
            CoordinatesHelper.Field.FromMLB(isBaseball, dbContact.LandingLocationX, dbContact.LandingLocationY, out double hitX, out double hitY);
            this.HitFallPositionX = hitX;
            this.HitFallPositionY = hitY;
        }
    }

    private void BuildTrackManData(EventEntityBase dbPitch)
    {
        // Unlike HitTrajectory, the automatic trajectory is overwritten by every call that has
        // contact data, so the last such call wins.
        Contact contact = dbPitch.Contact;
        if (contact == null)
        {
            return;
        }

        // LanvaLix's Trajectory numbers its members as HitTrajectory does.
        this.HitTrajectoryAuto = (Pelberia.Baseball.Model.Games.HitTrajectory)contact.ContactTypeAuto;
        // Math.Round rounds to the nearest whole number with ties to even, so 95.5 becomes 96 and
        // 94.5 becomes 94; a zero or negative speed keeps the previous value.
        if (contact.ExitSpeedMph > 0)
        {
            this.ExitVelocity = System.Math.Round(contact.ExitSpeedMph);
        }
    }

    internal void BuildAtBatDetails(BatballEventEntity dbPitch, bool includeTrackManFields)
    {
        // Result changes only for events that carry a plate appearance result, so events without
        // one keep the earlier value.
        if (dbPitch.PlateAppearanceResult != LanvaLix.Baseball.Consolidated.Source.PlateAppearanceResult.None)
        {
            this.Result = GameEventsBuilder<Game, BatballEventEntity>.BuildAtBatResult(dbPitch);
        }

        // Only the first non-None contact type is kept, and once HitTrajectory is set, later
        // events cannot change it.
        if (dbPitch.Contact != null && this.HitTrajectory == Pelberia.Baseball.Model.Games.HitTrajectory.None
            && dbPitch.Contact.ContactType != LanvaLix.Baseball.Trajectory.None)
        {
            this.HitTrajectory = (Pelberia.Baseball.Model.Games.HitTrajectory)dbPitch.Contact.ContactType;
        }

        // RBI is replaced, not summed, by each event with a positive count, and zero keeps the
        // prior value.
        if (dbPitch.Rbi > 0)
        {
            this.RunsBattedIn = dbPitch.Rbi;
        }

        // Game events add exit velocity and automatic trajectory only when the caller asks for
        // them.
        if (includeTrackManFields)
        {
            this.BuildTrackManData(dbPitch);
        }
    }

    internal void BuildAtBatDetails(PracticeEventEntity dbSessionEvent)
    {
        if (dbSessionEvent.PlateAppearanceResult != LanvaLix.Baseball.Consolidated.Source.PlateAppearanceResult.None)
        {
            this.Result = GameEventsBuilder<PracticeSession, PracticeEventEntity>.BuildAtBatResult(dbSessionEvent);
        }

        if (dbSessionEvent.Contact != null && this.HitTrajectory == Pelberia.Baseball.Model.Games.HitTrajectory.None
            && dbSessionEvent.Contact.ContactType != LanvaLix.Baseball.Trajectory.None)
        {
            this.HitTrajectory = (Pelberia.Baseball.Model.Games.HitTrajectory)dbSessionEvent.Contact.ContactType;
        }

        if (dbSessionEvent.Rbi > 0)
        {
            this.RunsBattedIn = dbSessionEvent.Rbi;
        }

        // Practice events always take the TrackMan fields, since this overload has no flag to skip
        // them.
        this.BuildTrackManData(dbSessionEvent);
    }

    internal void SetAtBatFataForTests(AtBatResult atBatResult, HitTrajectory trajectory)
    {
        this.Result = atBatResult;
        this.HitTrajectory = trajectory;
    }

    public override string ToString()
    {
        // Takes the first event with a non-null player on each side, so the text still shows names
        // when the first event lacks a shift.
        var batter = this._events.Select(p => p.BatterShift?.Player).FirstOrDefault(p => p != null);
        var pitcher = this._events.Select(p => p.PitcherShift?.Player).FirstOrDefault(p => p != null);
        return $"{this.Abbreviation}. {pitcher} vs {batter}";
    }

    public EntityId Id { get; }
    public bool IsBaseball { get; }

    public int CompareTo(IReadOnlyAtBat other)
    {
        return AtBat.Comparer.Compare(this, other);
    }

    public int CompareTo(IMultiGameAtBat other)
    {
        return AtBat.Comparer.Compare(this, other);
    }
}
