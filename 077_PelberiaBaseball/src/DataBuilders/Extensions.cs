/*
 * Converts stored event entities and source enums into model values, maps the consolidated data
 * source onto the model's DataSourceType, normalises game names and label groups, and copies
 * TrackMan measurements onto model pitches. The Pitch overload of BuildTrackManDetails first runs
 * the ITrackManPitch overload for the shared pitch, contact and catcher fields, then sets the
 * Pitch-only fields from the same entity. Each of the three measurement sections is optional and
 * handled on its own, so a missing section leaves those target members as they were. GetLeagueId
 * reads the league through either a game or a practice session, depending on the entity's runtime
 * type.
 */
using System;

namespace Pelberia.Baseball.DataBuilders
{
    public static class Extensions
    {
        /// <summary>
        /// Only Training and Testing have their own mapping; every other EventType value falls to
        /// Standard, so this never throws, unlike ToBaseballConsolidated below.
        /// </summary>
        public static Pelberia.Baseball.Model.Games.DatabaseEventType GetDatabaseEventType(this Pelberia.Baseball.DataContracts.EventEntityBase dbEvent)
        {
            Pelberia.Baseball.Model.Games.DatabaseEventType type;
            switch (dbEvent.EventType)
            {
                case global::LanvaLix.Baseball.Consolidated.Source.EventType.Training:
                    type = Pelberia.Baseball.Model.Games.DatabaseEventType.Training;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.EventType.Testing:
                    type = Pelberia.Baseball.Model.Games.DatabaseEventType.Testing;
                    break;
                default:
                    type = Pelberia.Baseball.Model.Games.DatabaseEventType.Standard;
                    break;
            }
            return type;
        }

        /// <summary>
        /// The event type is supplied by the caller rather than derived here; GetDatabaseEventType
        /// gives one from the same entity.
        /// </summary>
        public static Pelberia.Baseball.Model.Games.DatabaseIdEventInfo ToDatabaseIdEvent(
            this Pelberia.Baseball.DataContracts.EventEntityBase dbEvent,
            Pelberia.Baseball.Model.Games.DatabaseEventType eventType)
        {
            return new Pelberia.Baseball.Model.Games.DatabaseIdEventInfo(
                dbEvent.Id, dbEvent.Iid,
                dbEvent.EventNumInGame, dbEvent.EventId, dbEvent.EventIid,
                eventType);
        }

        /// <summary>
        /// Maps each listed consolidated Datasource member to the DataSourceType member of the same
        /// name; any value without a case throws instead of falling back to a default.
        /// </summary>
        public static Pelberia.Baseball.Model.DataSourceType ToBaseballConsolidated(this LanvaLix.Baseball.Consolidated.Source.Datasource value)
        {
            Pelberia.Baseball.Model.DataSourceType result;
            switch (value)
            {
                // The games' own logged events (what ToSynergyClientConsolidated asks for Pelberia).
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.Pelberia:
                    result = Pelberia.Baseball.Model.DataSourceType.Pelberia;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballBattingTraining:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballBattingTraining;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballPitchingTraining:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballPitchingTraining;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballFielding:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballFielding;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballSimulatedGame:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballSimulatedGame;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballCollegiateAsaHomeGame:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballCollegiateAsaHomeGame;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballCollegiateSynergyHomeGame:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballCollegiateSynergyHomeGame;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballCollegiateAsaAwayGame:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballCollegiateAsaAwayGame;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballCollegiateSynergyAwayGame:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballCollegiateSynergyAwayGame;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballCollegiateAsaGame:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballCollegiateAsaGame;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballHomeAssociationGame:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballHomeAssociationGame;
                    break;
                case global::LanvaLix.Baseball.Consolidated.Source.Datasource.BaseballHomeAssociationTraining:
                    result = Pelberia.Baseball.Model.DataSourceType.BaseballHomeAssociationTraining;
                    break;
                default:
                    // The exception carries the unmapped value, so a Datasource member added
                    // without a case here fails at conversion time.
                    throw new Pelberia.NotSupportedException<LanvaLix.Baseball.Consolidated.Source.Datasource>(value);
            }
            return result;
        }

        public static string AdjustGameName(this string gameName)
        {
            return gameName.Contains(" @ ") ? gameName : gameName.Replace("@", " @ ");
        }

        /// <summary>
        /// Enum.TryParse here is case-sensitive, so "other" does not match Other. Null, empty or
        /// unknown names give Other, while a numeric string such as "3" parses even if no member
        /// has that value.
        /// </summary>
        public static TrainingWorkoutLabelGroup GetTrainingWorkoutLabelGroup(this string groupName)
        {
            TrainingWorkoutLabelGroup result;
            return Enum.TryParse<TrainingWorkoutLabelGroup>(groupName, out result) ? result : TrainingWorkoutLabelGroup.Other;
        }

        /// <summary>
        /// Copies the measurements shared by every ITrackManPitch from three optional source parts;
        /// each null part is skipped, and nothing is reset, so a reused target keeps its earlier
        /// values for that part.
        /// </summary>
        public static void BuildTrackManDetails(
            this Pelberia.Baseball.Model.Games.ITrackManPitch target,
            Pelberia.Baseball.DataContracts.Source.Pitch pitch,
            Pelberia.Baseball.DataContracts.Source.Contact contact,
            Pelberia.Baseball.DataContracts.Source.CatcherInfo catcherInfo)
        {
            if (pitch != null)
            {
                // Update abstract pitch details
                target.SpinRate = pitch.SpinRpm;
                target.ExtensionFeet = pitch.ExtensionFeet;
                target.Tilt = pitch.Tilt;
                target.EffectiveSpeed = pitch.EffectiveSpeedMph;
                target.BreakInchesHorizontal = pitch.BreakInchesHorizontal;
                target.BreakInchesVertical = pitch.BreakInchesVertical;
                target.BreakInchesVerticalInduced = pitch.BreakInchesVerticalInduced;
                target.ReleaseVerticalAngle = pitch.ReleaseVerticalAngle;
                target.ReleaseHorizontalAngle = pitch.ReleaseHorizontalAngle;
                target.SpinAxis = pitch.SpinAxis;
                target.VerticalApproachAngle = pitch.VerticalApproachAngle;
                target.HorizontalApproachAngle = pitch.HorizontalApproachAngle;
                target.ReleasePositionInchesVertical = pitch.ReleasePositionInchesVertical;
                target.ReleasePositionInchesHorizontal = pitch.ReleasePositionInchesHorizontal;
                target.PlateSpeedMph = pitch.PlateSpeedMph;
                // The millisecond count is always turned into a TimeSpan when a pitch is present,
                // so 450 becomes 0.45 seconds and 0 becomes TimeSpan.Zero rather than staying
                // unset.
                target.TimeToPlate = TimeSpan.FromMilliseconds(pitch.PitchTimeToPlateMillis);
            }

            if (contact != null)
            {
                // Update abstract contact details
                target.ExitSpeedMph = contact.ExitSpeedMph;
                target.LaunchAngleDegrees = contact.LaunchAngleDegrees;
                target.ExitDirectionAngle = contact.ExitDirectionAngle;
                target.ContactSpinRpm = contact.SpinRpm;
                target.BearingFeetHorizontal = contact.BearingFeetHorizontal;
                target.ContactDistanceFeet = contact.DistanceFeet;
                target.DistanceLastTracked = contact.DistanceLastTracked;
                // Same conversion as TimeToPlate: a 4200 ms hang time becomes 4.2 seconds.
                target.BallHangTime = TimeSpan.FromMilliseconds(contact.BallHangTimeMillis);
            }

            if (catcherInfo != null)
            {
                // The pop time is the only catcher value set through the interface; the other
                // catcher fields are set by the Pitch overload.
                target.CatcherPopTime = TimeSpan.FromMilliseconds(catcherInfo.CatcherPopTimeMillis);
            }
        }

        /// <summary>
        /// dbEvent must not be null, because its Pitch, Contact and CatcherInfo are read without a
        /// check. The shared TrackMan fields are set first, and the Pitch-specific fields from the
        /// same three parts follow.
        /// </summary>
        internal static void BuildTrackManDetails(
            this Pelberia.Baseball.Model.Games.Pitch target,
            Pelberia.Baseball.DataContracts.EventEntityBase dbEvent)
        {
            // Viewing the target as ITrackManPitch makes the three-argument call resolve to the
            // interface overload above.
            Pelberia.Baseball.Model.Games.ITrackManPitch trackManPitch = target; // building pitch interface details
            trackManPitch.BuildTrackManDetails(dbEvent.Pitch, dbEvent.Contact, dbEvent.CatcherInfo);
            var pitch = dbEvent.Pitch;
            if (pitch != null)
            {
                // PitchKindAuto is converted by the static ConvertPitchType of the closed
                // GameEventsBuilder type, passing false as its second argument.
                target.PitchTypeAuto = GameEventsBuilder<Pelberia.Baseball.Model.Games.Game, Pelberia.Baseball.DataContracts.BatballEventEntity>.ConvertPitchType(pitch.PitchKindAuto, false);
                target.PitchSpeedDrop = pitch.PitchSpeedDrop;
                target.PitchReleaseTimeUtc = pitch.PitchReleaseTimeUtc;
                target.PitchLastMeasuredX = pitch.PitchLastMeasuredX;
                target.PitchLastMeasuredY = pitch.PitchLastMeasuredY;
                target.PitchLastMeasuredZ = pitch.PitchLastMeasuredZ;
                target.PitchTrajectoryXc0 = pitch.PitchTrajectoryXc0;
                target.PitchTrajectoryXc1 = pitch.PitchTrajectoryXc1;
                target.PitchTrajectoryXc2 = pitch.PitchTrajectoryXc2;
                target.PitchTrajectoryYc0 = pitch.PitchTrajectoryYc0;
                target.PitchTrajectoryYc1 = pitch.PitchTrajectoryYc1;
                target.PitchTrajectoryYc2 = pitch.PitchTrajectoryYc2;
                target.PitchTrajectoryZc0 = pitch.PitchTrajectoryZc0;
                target.PitchTrajectoryZc1 = pitch.PitchTrajectoryZc1;
                target.PitchTrajectoryZc2 = pitch.PitchTrajectoryZc2;
                target.Pfxx = pitch.Pfxx;
                target.Pfxz = pitch.Pfxz;
                target.X0 = pitch.X0;
                target.Y0 = pitch.Y0;
                target.Z0 = pitch.Z0;
                target.Vx0 = pitch.Vx0;
                target.Vy0 = pitch.Vy0;
                target.Vz0 = pitch.Vz0;
                target.Ax = pitch.Ax;
                target.Ay = pitch.Ay;
                target.Az = pitch.Az;
                target.SpinAxis3dTransverseAngle = pitch.SpinAxis3dTransverseAngle;
                target.SpinAxis3dLongitudinalAngle = pitch.SpinAxis3dLongitudinalAngle;
                target.SpinAxis3dActiveSpinRate = pitch.SpinAxis3dActiveSpinRate;
                target.SpinAxis3dSpinEfficiency = pitch.SpinAxis3dSpinEfficiency;
                target.SpinAxis3dTilt = pitch.SpinAxis3dTilt;
            }
            var contact = dbEvent.Contact;
            if (contact != null)
            {
                // The contact type is cast by its numeric value to HitTrajectory, so both enums
                // must keep matching values. target.AtBat must be non-null whenever contact data
                // exists.
                target.AtBat.HitTrajectoryAuto = (Pelberia.Baseball.Model.Games.HitTrajectory)contact.ContactTypeAuto;
                if (contact.ExitSpeedMph > 0)
                    target.AtBat.ExitVelocity = System.Math.Round(contact.ExitSpeedMph); // populate AtBat.ExitVelocity only if ExitSpeedMph is valid
                target.PositionAt110X = contact.PositionAt110X;
                target.PositionAt110Y = contact.PositionAt110Y;
                target.PositionAt110Z = contact.PositionAt110Z;
                target.ContactPositionX = contact.ContactPositionX;
                target.ContactPositionY = contact.ContactPositionY;
                target.ContactPositionZ = contact.ContactPositionZ;
                target.HitSpinAxis = contact.HitSpinAxis;
                target.HitTrajectoryXc0 = contact.HitTrajectoryXc0;
                target.HitTrajectoryXc1 = contact.HitTrajectoryXc1;
                target.HitTrajectoryXc2 = contact.HitTrajectoryXc2;
                target.HitTrajectoryXc3 = contact.HitTrajectoryXc3;
                target.HitTrajectoryXc4 = contact.HitTrajectoryXc4;
                target.HitTrajectoryXc5 = contact.HitTrajectoryXc5;
                target.HitTrajectoryXc6 = contact.HitTrajectoryXc6;
                target.HitTrajectoryXc7 = contact.HitTrajectoryXc7;
                target.HitTrajectoryXc8 = contact.HitTrajectoryXc8;
                target.HitTrajectoryYc0 = contact.HitTrajectoryYc0;
                target.HitTrajectoryYc1 = contact.HitTrajectoryYc1;
                target.HitTrajectoryYc2 = contact.HitTrajectoryYc2;
                target.HitTrajectoryYc3 = contact.HitTrajectoryYc3;
                target.HitTrajectoryYc4 = contact.HitTrajectoryYc4;
                target.HitTrajectoryYc5 = contact.HitTrajectoryYc5;
                target.HitTrajectoryYc6 = contact.HitTrajectoryYc6;
                target.HitTrajectoryYc7 = contact.HitTrajectoryYc7;
                target.HitTrajectoryYc8 = contact.HitTrajectoryYc8;
                target.HitTrajectoryZc0 = contact.HitTrajectoryZc0;
                target.HitTrajectoryZc1 = contact.HitTrajectoryZc1;
                target.HitTrajectoryZc2 = contact.HitTrajectoryZc2;
                target.HitTrajectoryZc3 = contact.HitTrajectoryZc3;
                target.HitTrajectoryZc4 = contact.HitTrajectoryZc4;
                target.HitTrajectoryZc5 = contact.HitTrajectoryZc5;
                target.HitTrajectoryZc6 = contact.HitTrajectoryZc6;
                target.HitTrajectoryZc7 = contact.HitTrajectoryZc7;
                target.HitTrajectoryZc8 = contact.HitTrajectoryZc8;
                target.MaxHeight = contact.MaxHeight;

                // MeasuredDuration takes the raw millisecond value, unlike the TimeSpan
                // conversions in the interface overload.
                target.MeasuredDuration = contact.MeasuredDurationMillis;
            }
            var catcherInfo = dbEvent.CatcherInfo;
            if (catcherInfo != null)
            {
                target.CatcherBasePositionX = catcherInfo.CatcherBasePositionX;
                target.CatcherBasePositionY = catcherInfo.CatcherBasePositionY;
                target.CatcherBasePositionZ = catcherInfo.CatcherBasePositionZ;
                target.CatcherCatchPositionX = catcherInfo.CatcherCatchPositionX;
                target.CatcherCatchPositionY = catcherInfo.CatcherCatchPositionY;
                target.CatcherCatchPositionZ = catcherInfo.CatcherCatchPositionZ;
                target.CatcherExchangeTime = catcherInfo.CatcherExchangeTime;
                target.CatcherThrowPositionX = catcherInfo.CatcherThrowPositionX;
                target.CatcherThrowPositionY = catcherInfo.CatcherThrowPositionY;
                target.CatcherThrowPositionZ = catcherInfo.CatcherThrowPositionZ;
                target.CatcherReleaseSpeedMph = catcherInfo.CatcherReleaseSpeedMph;
                target.CatcherThrowTrajectoryXc0 = catcherInfo.CatcherThrowTrajectoryXc0;
                target.CatcherThrowTrajectoryXc1 = catcherInfo.CatcherThrowTrajectoryXc1;
                target.CatcherThrowTrajectoryXc2 = catcherInfo.CatcherThrowTrajectoryXc2;
                target.CatcherThrowTrajectoryYc0 = catcherInfo.CatcherThrowTrajectoryYc0;
                target.CatcherThrowTrajectoryYc1 = catcherInfo.CatcherThrowTrajectoryYc1;
                target.CatcherThrowTrajectoryYc2 = catcherInfo.CatcherThrowTrajectoryYc2;
                target.CatcherThrowTrajectoryZc0 = catcherInfo.CatcherThrowTrajectoryZc0;
                target.CatcherThrowTrajectoryZc1 = catcherInfo.CatcherThrowTrajectoryZc1;
                target.CatcherThrowTrajectoryZc2 = catcherInfo.CatcherThrowTrajectoryZc2;
                target.CatcherTimeToBaseMillis = catcherInfo.CatcherTimeToBaseMillis;
            }
        }

        /// <summary>
        /// Type patterns never match null, so a null source reaches the default case and yields
        /// null, as does any other entity type.
        /// </summary>
        internal static string GetLeagueId(this Pelberia.Baseball.DataContracts.EventEntityBase source)
        {
            switch (source)
            {
                case Pelberia.Baseball.DataContracts.BatballEventEntity batballEvent:
                    // A missing Game or League yields null through the null-conditional chain
                    // rather than throwing.
                    return batballEvent.Game?.League?.Id;
                case Pelberia.Baseball.DataContracts.Baseball.Practice.PracticeEventEntity practiceEvent:
                    // Practice events reach the league through their session instead of a game.
                    return practiceEvent.Session?.League?.Id;
                default:
                    return null;
            }
        }
    }
}
