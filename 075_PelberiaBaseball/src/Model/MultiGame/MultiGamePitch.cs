/*
 * Builds a pitch event in a multi-game at-bat from either a game event entity or a practice event
 * entity. Each overload first runs the base build and then maps the pitch fields: zone, contact
 * field zone, pitch kind through the shared data mapper, speed, result, modifier, bunt and swing
 * types, plate location, the pitcher's pitch count, hit quality and tracking details. The practice
 * overload also reads execution, intended zones and swing result, plus trajectory and landing
 * location for hit-trajectory sessions. Equality and hashing rest on the database Id alone.
 */
using System;

using Pelberia.Baseball.Data.Mapper;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Baseball.Practice;
using PracticeEventEntity = Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity;
using PracticeSession = Pelberia.Baseball.Model.Practice.PracticeSession;

namespace Pelberia.Baseball.Model.MultiGame;

internal sealed class MultiGamePitch : MultiGameEvent, ITrackManPitch, IEquatable<MultiGamePitch>
{
    /// <summary>
    /// Shared mapper instance captured at construction and used to map the entity's pitch kind.
    /// </summary>
    private readonly DataMapper _dataMapper;

    internal MultiGamePitch(MultiGameAtBat ab, int atBatEventIndex, int pitchNumberInAtBat)
        : base(ab, atBatEventIndex, pitchNumberInAtBat)
    {
        _dataMapper = DataMapper.Instance;
    }

    public override AtBatEventType AtBatEventType => AtBatEventType.Pitch;

    internal override void BuildEventDetails(BatballEventEntity dbEvent, bool includeTrackManFields = true)
    {
        base.BuildEventDetails(dbEvent, includeTrackManFields);
        Zone = dbEvent.Pitch.PitchZone;
        // A pitch without contact gets FieldZone.None; otherwise the entity's numeric zone is cast
        // directly.
        FieldZone = dbEvent.Contact != null ? (Games.FieldZone)dbEvent.Contact.FieldZone : Games.FieldZone.None;
        IsLastPitchInAtBat = dbEvent.Pitch.LastInPlateAppearance;

        // Falls back to PitchKind.None when the mapper is null or the mapping gives no value.
        var pitchKind = _dataMapper?.Map<PitchKind>(dbEvent.Pitch.PitchKind) ?? PitchKind.None;

        Speed = GameEventsBuilder<Game, BatballEventEntity>.BuildPitchSpeed(dbEvent);
        Result = GameEventsBuilder<Game, BatballEventEntity>.BuildPitchResult(dbEvent.Pitch);
        Modifier = dbEvent.Pitch.PitchResultModifier.ToModel();
        PitchType = GameEventsBuilder<Game, BatballEventEntity>.ConvertPitchType(pitchKind);

        // Bunt and swing types keep their current values when the entity has no batter info.
        if (dbEvent.BatterInfo != null)
        {
            BuntType = (BuntType)dbEvent.BatterInfo.BuntType;
            SwingType = (SwingType)dbEvent.BatterInfo.SwingType;
        }

        // The helper combines the raw plate location with the strike zone top and bottom to
        // produce PositionX and PositionY.
        CoordinatesHelper.Pitch.FromMLB(dbEvent.Pitch.Px,
            dbEvent.Pitch.Pz,
            dbEvent.Pitch.StrikeZoneInchesTop,
            dbEvent.Pitch.StrikeZoneInchesBottom,
            out var positionX,
            out var positionY);
        PositionX = positionX;
        PositionY = positionY;

        if (dbEvent.PitcherInfo != null)
        {
            // Set only when pitcher info is present; otherwise the previous value stays.
            TotalPitcherPitchesAfter = dbEvent.PitcherInfo.PitchesCount;
        }

        // A pitch with no contact has no hit quality. Solid is folded into Medium, so this model
        // never holds Solid.
        HitQuality = (HitQuality)(dbEvent.Contact?.ContactImpact ?? default);
        if (HitQuality == HitQuality.Solid)
            HitQuality = HitQuality.Medium;

        // build TrackMan details
        if (includeTrackManFields)
        {
            // Tracking details are skipped when includeTrackManFields is false.
            this.BuildTrackManDetails(dbEvent.Pitch, dbEvent.Contact, dbEvent.CatcherInfo);
        }
    }


    /// <summary>
    /// Same order as the game overload with practice-only fields added; this overload has no flag,
    /// so tracking details are always built.
    /// </summary>
    internal override void BuildEventDetails(PracticeEventEntity dbSessionEvent)
    {
        base.BuildEventDetails(dbSessionEvent);
        Zone = dbSessionEvent.Pitch.PitchZone;
        FieldZone = dbSessionEvent.Contact != null ? (Games.FieldZone)dbSessionEvent.Contact.FieldZone : Games.FieldZone.None;
        IsLastPitchInAtBat = dbSessionEvent.Pitch.LastInPlateAppearance;

        var pitchKind = _dataMapper?.Map<PitchKind>(dbSessionEvent.Pitch.PitchKind) ?? PitchKind.None;

        Speed = GameEventsBuilder<PracticeSession, PracticeEventEntity>.BuildPitchSpeed(dbSessionEvent);
        Result = GameEventsBuilder<Game, BatballEventEntity>.BuildPitchResult(dbSessionEvent.Pitch);
        Modifier = dbSessionEvent.Pitch.PitchResultModifier.ToModel();
        PitchType = GameEventsBuilder<Game, BatballEventEntity>.ConvertPitchType(pitchKind);

        // Execution, intended zones and swing result are cast straight from the entity's values.
        if (dbSessionEvent.Pitch != null)
        {
            PitchExecution = (Games.PitchExecution)dbSessionEvent.Pitch.PitchExecution;
            IntendedPitchZones = dbSessionEvent.Pitch.IntendedPitchZone;
            SwingResult = (PracticeSwingResult)dbSessionEvent.Pitch.SwingResult;
        }

        if (dbSessionEvent.BatterInfo != null)
        {
            BuntType = (BuntType)dbSessionEvent.BatterInfo.BuntType;
            SwingType = (SwingType)dbSessionEvent.BatterInfo.SwingType;
        }

        // With contact, hit-trajectory sessions take the trajectory from the contact type and
        // compute a landing location, passing true only when the session's sport id equals a fixed
        // id; other sessions reset the trajectory to None. Without contact the trajectory is left
        // as it was.
        if (dbSessionEvent.Contact != null)
        {
            var practiceSession = dbSessionEvent.Session;
            if (practiceSession is { Type: LanvaLix.Baseball.Practice.PracticeSessionType.HitTrajectory })
            {
                SessionHitTrajectory = (HitTrajectory)dbSessionEvent.Contact.ContactType;
                GameEventsBuilder<PracticeSession, PracticeEventEntity>.GetLandingLocations(
                    dbSessionEvent.Session.Sport.Id == "570aaedc46c5d11de0f8c0bd",
                    dbSessionEvent.Contact,
                    out var landingLocationX,
                    out var landingLocationY);
                SessionHitFallPositionX = landingLocationX;
                SessionHitFallPositionY = landingLocationY;
            }
            else
            {
                SessionHitTrajectory = HitTrajectory.None;
            }
        }

        CoordinatesHelper.Pitch.FromMLB(dbSessionEvent.Pitch.Px,
            dbSessionEvent.Pitch.Pz,
            dbSessionEvent.Pitch.StrikeZoneInchesTop,
            dbSessionEvent.Pitch.StrikeZoneInchesBottom,
            out var positionX,
            out var positionY);
        PositionX = positionX;
        PositionY = positionY;

        if (dbSessionEvent.PitcherInfo != null)
        {
            TotalPitcherPitchesAfter = dbSessionEvent.PitcherInfo.PitchesCount;
        }

        // Same folding as the game overload: no contact gives the default quality and Solid
        // becomes Medium.
        HitQuality = (HitQuality)(dbSessionEvent.Contact?.ContactImpact ?? default);
        if (HitQuality == HitQuality.Solid)
            HitQuality = HitQuality.Medium;

        // build TrackMan details
        this.BuildTrackManDetails(dbSessionEvent.Pitch, dbSessionEvent.Contact, dbSessionEvent.CatcherInfo);
    }

    /// <summary>
    /// Compares Ids only; an other that is null or does not implement IDatabaseIdEvent is compared
    /// as a null Id.
    /// </summary>
    public bool Equals(IReadOnlyPitch other) => Id == (other as IDatabaseIdEvent)?.Id;

    public bool Equals(MultiGamePitch other) => Equals((IReadOnlyPitch)other);

    public override bool Equals(object obj) => Equals(obj as IReadOnlyPitch);

    /// <summary>
    /// Uses the same Id as Equals, so equal pitches hash alike.
    /// </summary>
    public override int GetHashCode() => Id.GetHashCode();

    /// <summary>
    /// Produces "{at-bat abbreviation}.P{display index} {pitcher last name} vs {batter last name} /
    /// {result}"; a missing shift leaves that name blank.
    /// </summary>
    public override string ToString()
    {
        var pitcherShift = PitcherShift;
        var batterShift = BatterShift;

        var pitcherLastName = pitcherShift?.GamePlayer.Player.LastName;
        var batterLastName = batterShift?.GamePlayer.Player.LastName;

        return $"{AtBat.Abbreviation}.P{DisplayIndex} {pitcherLastName} vs {batterLastName} / {Result}";
    }
}
