using System;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.Data;

/// <summary>
/// Extension methods that turn the report columns a user picks into the statistic codes the data
/// service expects. Every method maps one enum value at a time and throws for any value it has no
/// case for, including integers cast to the enum outside its named members. Adding a member to a
/// column enum therefore needs a matching case here, or selecting that column fails at run time.
/// </summary>
public static partial class Extensions {

    /// <summary>
    /// Maps a count-report column to a pitch statistic. Only Contact and NoContact depend on role;
    /// every other column maps the same way for any role, and for those columns the role is never
    /// read.
    /// </summary>
    public static PitchReportStatistic ToPitchReportStatistic(this CountReportColumn value, string role) {
        switch (value) {
            case CountReportColumn.Total:
                return PitchReportStatistic.Total;
            case CountReportColumn.InPlay:
                return PitchReportStatistic.InPlay;
            // When PlayerFilter.IsPlayerAhead(role) is true, this column asks for Miss rather than
            // Contact. NoContact below does the reverse, so the two columns always request
            // different statistics for the same role.
            case CountReportColumn.Contact: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? PitchReportStatistic.Miss : PitchReportStatistic.Contact;
            }
            // Mirror of the Contact case. For a role where the player is ahead, Contact gives Miss
            // and NoContact gives Contact; otherwise Contact gives Contact and NoContact gives
            // Miss. Change both cases together to keep them opposite.
            case CountReportColumn.NoContact: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? PitchReportStatistic.Contact : PitchReportStatistic.Miss;
            }
            case CountReportColumn.Foul:
                return PitchReportStatistic.Foul;
            case CountReportColumn.Ball:
                return PitchReportStatistic.Ball;
            case CountReportColumn.CalledStrike:
                return PitchReportStatistic.CalledStrike;
            case CountReportColumn.SwingingStrike:
                return PitchReportStatistic.SwingingStrike;
            case CountReportColumn.HitByPitch:
                return PitchReportStatistic.HitByPitch;
            case CountReportColumn.SwingingAttempts:
                return PitchReportStatistic.SwingingAttempts;
            case CountReportColumn.InPlayOutside:
                return PitchReportStatistic.InPlayOutsideZone;
            case CountReportColumn.InPlayInside:
                return PitchReportStatistic.InPlayInsideZone;
            case CountReportColumn.Outside:
                return PitchReportStatistic.OutsideZone;
            case CountReportColumn.Inside:
                return PitchReportStatistic.InsideZone;
            case CountReportColumn.OutsideContact:
                return PitchReportStatistic.OutsideZoneContact;
            case CountReportColumn.OutsideNoContact:
                return PitchReportStatistic.OutsideZoneNoContact;
            case CountReportColumn.InsideContact:
                return PitchReportStatistic.InsideZoneContact;
            case CountReportColumn.InsideNoContact:
                return PitchReportStatistic.InsideZoneNoContact;
            // Reached by any column without a case, including a cast integer. The message carries
            // the enum type name and the value so the failing column can be identified.
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a pickoff-attempt column to the API pickoff statistic. The return type and every member
    /// are written with the full namespace, so the name resolves to the type in
    /// LanvaLix.Baseball whatever else is imported.
    /// </summary>
    public static LanvaLix.Baseball.PickoffReportStatistic ToPickoffReportStatistic(this PickoffAttemptReportColumn value) {
        switch (value) {
            case PickoffAttemptReportColumn.Attempts:
                return LanvaLix.Baseball.PickoffReportStatistic.Attempt;
            case PickoffAttemptReportColumn.Pickoffs:
                return LanvaLix.Baseball.PickoffReportStatistic.Pickoff;
            case PickoffAttemptReportColumn.PickoffsPerAttempt:
                return LanvaLix.Baseball.PickoffReportStatistic.PickoffPerAttempt;
            case PickoffAttemptReportColumn.PickoffRate:
                return LanvaLix.Baseball.PickoffReportStatistic.PickoffRate;
            case PickoffAttemptReportColumn.AverageCatcherMitt:
                return LanvaLix.Baseball.PickoffReportStatistic.AverageCatcherMitt;
            // Catcher pop columns map to the PopTime statistics (average, max and min), not to a
            // Catcher-prefixed member.
            case PickoffAttemptReportColumn.AverageCatcherPop:
                return LanvaLix.Baseball.PickoffReportStatistic.AveragePopTime;
            case PickoffAttemptReportColumn.AverageCatcherRelease:
                return LanvaLix.Baseball.PickoffReportStatistic.AverageCatcherRelease;
            case PickoffAttemptReportColumn.AverageDeliveryMitt:
                return LanvaLix.Baseball.PickoffReportStatistic.AverageDeliveryMitt;
            case PickoffAttemptReportColumn.AverageWindup:
                return LanvaLix.Baseball.PickoffReportStatistic.AverageWindup;
            case PickoffAttemptReportColumn.AverageLhpSet:
                return LanvaLix.Baseball.PickoffReportStatistic.AverageLhpSet;
            case PickoffAttemptReportColumn.MaxCatcherMitt:
                return LanvaLix.Baseball.PickoffReportStatistic.MaxCatcherMitt;
            case PickoffAttemptReportColumn.MaxCatcherPop:
                return LanvaLix.Baseball.PickoffReportStatistic.MaxPopTime;
            case PickoffAttemptReportColumn.MaxCatcherRelease:
                return LanvaLix.Baseball.PickoffReportStatistic.MaxCatcherRelease;
            case PickoffAttemptReportColumn.MaxDeliveryMitt:
                return LanvaLix.Baseball.PickoffReportStatistic.MaxDeliveryMitt;
            case PickoffAttemptReportColumn.MaxWindup:
                return LanvaLix.Baseball.PickoffReportStatistic.MaxWindup;
            case PickoffAttemptReportColumn.MaxLhpSet:
                return LanvaLix.Baseball.PickoffReportStatistic.MaxLhpSet;
            case PickoffAttemptReportColumn.MinCatcherPop:
                return LanvaLix.Baseball.PickoffReportStatistic.MinPopTime;
            case PickoffAttemptReportColumn.MinDeliveryMitt:
                return LanvaLix.Baseball.PickoffReportStatistic.MinDeliveryMitt;
            case PickoffAttemptReportColumn.MinWindup:
                return LanvaLix.Baseball.PickoffReportStatistic.MinWindup;
            case PickoffAttemptReportColumn.MinLhpSet:
                return LanvaLix.Baseball.PickoffReportStatistic.MinLhpSet;
            case PickoffAttemptReportColumn.Stolen:
                return LanvaLix.Baseball.PickoffReportStatistic.Steal;
            // The column member is SteelRate. It maps to StealRate.
            case PickoffAttemptReportColumn.SteelRate:
                return LanvaLix.Baseball.PickoffReportStatistic.StealRate;
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a pitching-report column to a pitching statistic. The method name ends in a doubled c,
    /// and callers must use it as spelled.
    /// </summary>
    public static PitchingReportStatistic ToPitchingReportStatisticc(this PitchReportColumn value) {
        switch (value) {
            case PitchReportColumn.Pitches:
                return PitchingReportStatistic.PitchCount;
            case PitchReportColumn.B:
                return PitchingReportStatistic.Ball;
            case PitchReportColumn.CS:
                return PitchingReportStatistic.CalledStrike;
            case PitchReportColumn.SS:
                return PitchingReportStatistic.SwingingStrike;
            case PitchReportColumn.CSPlusSS:
                return PitchingReportStatistic.CalledStrikeSwingingStrike;
            case PitchReportColumn.CSPlusSSPerc:
                return PitchingReportStatistic.CalledStrikeSwingingStrikePercentage;
            case PitchReportColumn.FP:
                return PitchingReportStatistic.PlusFastPitch;
            // V4 maps to SplitBelow. The column name gives no hint of this target, so check the
            // mapping here before renaming either member.
            case PitchReportColumn.V4:
                return PitchingReportStatistic.SplitBelow;
            case PitchReportColumn.IZ:
                return PitchingReportStatistic.StrikeZone;
            case PitchReportColumn.IZPerc:
                return PitchingReportStatistic.StrikeZonePercentage;
            case PitchReportColumn.OZ:
                return PitchingReportStatistic.StrikeZoneExtended;
            // SwStr maps to SwingingStrikeminusFoul, while SS above maps to SwingingStrike. The
            // two columns request different statistics.
            case PitchReportColumn.SwStr:
                return PitchingReportStatistic.SwingingStrikeminusFoul;
            case PitchReportColumn.Foul:
                return PitchingReportStatistic.Foul;
            case PitchReportColumn.HBP:
                return PitchingReportStatistic.HitByPitch;
            case PitchReportColumn.SwOut:
                return PitchingReportStatistic.SwingingStrikeOut;
            case PitchReportColumn.SwInZ:
                return PitchingReportStatistic.SwingingStrikeInZone;
            case PitchReportColumn.SwInZPerc:
                return PitchingReportStatistic.SwingingStrikeInZonePercentage;
            case PitchReportColumn.SwOOZ:
                return PitchingReportStatistic.SwingingStrikeExtended;
            case PitchReportColumn.SwOOZPerc:
                return PitchingReportStatistic.SwingingStrikeExtendedPercentage;
            // SwOutPerc maps to SwingingStrikePercentage, and SwOut_Perc below maps to
            // SwingingStrikeOutPercentage. The two names differ only by the underscore, but they
            // map to different statistics.
            case PitchReportColumn.SwOutPerc:
                return PitchingReportStatistic.SwingingStrikePercentage;
            case PitchReportColumn.AVGVelo:
                return PitchingReportStatistic.AverageVelocity;
            case PitchReportColumn.MaxVelo:
                return PitchingReportStatistic.MaxVelocity;
            case PitchReportColumn.AvgIV:
                return PitchingReportStatistic.AverageInducedVertical;
            case PitchReportColumn.AvgHM:
                return PitchingReportStatistic.AverageHorizontalMovement;
            case PitchReportColumn.Z_Perc:
                return PitchingReportStatistic.ZonePercentage;
            case PitchReportColumn.SwOut_Perc:
                return PitchingReportStatistic.SwingingStrikeOutPercentage;
            case PitchReportColumn.Z_Contact_Perc:
                return PitchingReportStatistic.ZoneContactPercentage;
            case PitchReportColumn.O_Contact_Perc:
                return PitchingReportStatistic.OutOfZoneContactPercentage;
            case PitchReportColumn.BIP_perc:
                return PitchingReportStatistic.BallInPlayPercentage;
            case PitchReportColumn.AvgEVeloBIP:
                return PitchingReportStatistic.AverageExitVelocity;
            case PitchReportColumn.MaxEVeloBIP:
                return PitchingReportStatistic.MaxExitVelocity;
            case PitchReportColumn.BIP:
                return PitchingReportStatistic.InPlay;
            case PitchReportColumn.ERoll:
                return PitchingReportStatistic.GroundBallRollExit;
            case PitchReportColumn.EGnd:
                return PitchingReportStatistic.GroundBallExit;
            case PitchReportColumn.ELine:
                return PitchingReportStatistic.LineExit;
            case PitchReportColumn.EFB:
                return PitchingReportStatistic.FlyBallExit;
            case PitchReportColumn.EPopUp:
                return PitchingReportStatistic.PopUpExit;
            case PitchReportColumn.EGB_Perc:
                return PitchingReportStatistic.GroundBallExitPercentage;
            case PitchReportColumn.EMB_Perc:
                return PitchingReportStatistic.MishitPercentage;
            case PitchReportColumn.ELD_Perc:
                return PitchingReportStatistic.LineDriveExitPercentage;
            case PitchReportColumn.EMB:
                return PitchingReportStatistic.MishitExit;
            case PitchReportColumn.ELD:
                return PitchingReportStatistic.LineDriveExit;
            // The S-prefixed columns (SOut, SIZ, SOOZ and their percentages) map to the
            // SwingingAttempt family. The Sw-prefixed columns above map to the SwingingStrike
            // family.
            case PitchReportColumn.SOut:
                return PitchingReportStatistic.SwingingAttempt;
            case PitchReportColumn.SIZ:
                return PitchingReportStatistic.SwingingAttemptInZone;
            case PitchReportColumn.SIZPerc:
                return PitchingReportStatistic.SwingingAttemptInZonePercentage;
            case PitchReportColumn.SOOZ:
                return PitchingReportStatistic.SwingingAttemptExtended;
            case PitchReportColumn.SOOZPerc:
                return PitchingReportStatistic.SwingingAttemptExtendedPercentage;
            case PitchReportColumn.SOutPerc:
                return PitchingReportStatistic.SwingingAttemptPercentage;
            case PitchReportColumn.MaxAttackAngle:
                return PitchingReportStatistic.MaxAttackAngle;
            case PitchReportColumn.MinAttackAngle:
                return PitchingReportStatistic.MinAttackAngle;
            case PitchReportColumn.AvgAttackAngle:
                return PitchingReportStatistic.AvgAttackAngle;
            case PitchReportColumn.MaxSpinRate:
                return PitchingReportStatistic.MaxSpinRate;
            case PitchReportColumn.MinSpinRate:
                return PitchingReportStatistic.MinSpinRate;
            case PitchReportColumn.AvgSpinRate:
                return PitchingReportStatistic.AverageSpinRate;
            case PitchReportColumn.AvgRelPosX:
                return PitchingReportStatistic.AverageReleasePositionX;
            case PitchReportColumn.AvgRelPosZ:
                return PitchingReportStatistic.AverageReleasePositionZ;
            case PitchReportColumn.AvgRelPosY:
                return PitchingReportStatistic.AverageReleasePositionY;
            case PitchReportColumn.AvgExtensionInFt:
                return PitchingReportStatistic.AverageExtensionInFt;
            case PitchReportColumn.AvgExtensionFromRub:
                return PitchingReportStatistic.AverageExtensionFromRubber;
            case PitchReportColumn.AvgVertApp:
                return PitchingReportStatistic.AverageVertAppr;
            case PitchReportColumn.AvgHorApp:
                return PitchingReportStatistic.AverageHorAppr;
            case PitchReportColumn.MaxVertApp:
                return PitchingReportStatistic.MaxVertAppr;
            case PitchReportColumn.MinVertApp:
                return PitchingReportStatistic.MinVertAppr;
            case PitchReportColumn.MaxHorApp:
                return PitchingReportStatistic.MaxHorAppr;
            case PitchReportColumn.MinHorApp:
                return PitchingReportStatistic.MinHorAppr;
            case PitchReportColumn.MaxExtensionInFt:
                return PitchingReportStatistic.MaxExtensionInFt;
            case PitchReportColumn.MinExtensionInFt:
                return PitchingReportStatistic.MinExtensionInFt;
            case PitchReportColumn.AvgSpinAxis:
                return PitchingReportStatistic.AverageSpinAxis;
            case PitchReportColumn.MaxSpinAxis:
                return PitchingReportStatistic.MaxSpinAxis;
            case PitchReportColumn.MinSpinAxis:
                return PitchingReportStatistic.MinSpinAxis;
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a hitting-approach column to a hitting statistic. Counts, percentages, and min/avg/max
    /// measures are separate members on both sides.
    /// </summary>
    public static HittingReportStatistic ToHittingReportStatistic(this HittingApproachReportColumn value) {
        switch (value) {
            case HittingApproachReportColumn.InZoneSwings:
                return HittingReportStatistic.InZoneSwingCount;
            case HittingApproachReportColumn.InZoneContact:
                return HittingReportStatistic.InZoneContactCount;
            case HittingApproachReportColumn.InZoneWhiff:
                return HittingReportStatistic.InZoneWhiffs;
            case HittingApproachReportColumn.InZoneSwingingStrike:
                return HittingReportStatistic.InZoneSwingingStrikes;
            case HittingApproachReportColumn.InZoneFoul:
                return HittingReportStatistic.InZoneFouls;
            case HittingApproachReportColumn.OutZoneSwings:
                return HittingReportStatistic.OutZoneSwingCount;
            case HittingApproachReportColumn.OutZoneContact:
                return HittingReportStatistic.OutZoneContactCount;
            case HittingApproachReportColumn.OutZoneWhiff:
                return HittingReportStatistic.OutZoneWhiffs;
            case HittingApproachReportColumn.OutZoneSwingingStrike:
                return HittingReportStatistic.OutZoneSwingingStrikes;
            case HittingApproachReportColumn.OutZoneFoul:
                return HittingReportStatistic.OutZoneFouls;
            // ZoneSwings maps to a percentage (InZoneSwingPercentage), not to a count. The in-zone
            // swing count comes from InZoneSwings.
            case HittingApproachReportColumn.ZoneSwings:
                return HittingReportStatistic.InZoneSwingPercentage;
            case HittingApproachReportColumn.OutZoneSwingPercentage:
                return HittingReportStatistic.OutZoneSwingPercentage;
            case HittingApproachReportColumn.SwingZoneContactPercentage:
                return HittingReportStatistic.SwingInZoneContactPercentage;
            case HittingApproachReportColumn.SwingOutZoneContactPercentage:
                return HittingReportStatistic.SwingOutZoneContactPercentage;
            case HittingApproachReportColumn.SwingSwingingStrikesPercentage:
                return HittingReportStatistic.SwingingStrikePercentage;
            case HittingApproachReportColumn.SwingWhiffPercentage:
                return HittingReportStatistic.WhiffPercentage;
            case HittingApproachReportColumn.SwingFoulsPercentage:
                return HittingReportStatistic.FoulPercentage;
            case HittingApproachReportColumn.AvgEV:
                return HittingReportStatistic.AverageExitVelocity;
            case HittingApproachReportColumn.MaxEV:
                return HittingReportStatistic.MaxExitVelocity;
            case HittingApproachReportColumn.TopEVs:
                return HittingReportStatistic.TopHitExitVelocityAverage;
            // Hits maps to HittingAttempts.
            case HittingApproachReportColumn.Hits:
                return HittingReportStatistic.HittingAttempts;
            case HittingApproachReportColumn.HardHitPercentage:
                return HittingReportStatistic.HardHitPercentage;
            case HittingApproachReportColumn.GBPercentage:
                return HittingReportStatistic.GroundBallPercentage;
            case HittingApproachReportColumn.FBPercentage:
                return HittingReportStatistic.FlyBallPercentage;
            case HittingApproachReportColumn.LDPercentage:
                return HittingReportStatistic.LineDrivePercentage;
            case HittingApproachReportColumn.PopUpPercentage:
                return HittingReportStatistic.PopUpPercentage;
            case HittingApproachReportColumn.AvgAttackAngle:
                return HittingReportStatistic.AverageAttackAngle;
            case HittingApproachReportColumn.MaxAttackAngle:
                return HittingReportStatistic.MaxAttackAngle;
            case HittingApproachReportColumn.MinAttackAngle:
                return HittingReportStatistic.MinAttackAngle;
            case HittingApproachReportColumn.MinEV:
                return HittingReportStatistic.MinExitVelocity;
            case HittingApproachReportColumn.AvgLaunchAngle:
                return HittingReportStatistic.AverageLaunchAngle;
            case HittingApproachReportColumn.MaxLaunchAngle:
                return HittingReportStatistic.MaxLaunchAngle;
            case HittingApproachReportColumn.MinLaunchAngle:
                return HittingReportStatistic.MinLaunchAngle;
            case HittingApproachReportColumn.AvgDistance:
                return HittingReportStatistic.AverageDistance;
            case HittingApproachReportColumn.MaxDistance:
                return HittingReportStatistic.MaxDistance;
            case HittingApproachReportColumn.MinDistance:
                return HittingReportStatistic.MinDistance;
            case HittingApproachReportColumn.AvgHangTime:
                return HittingReportStatistic.AverageHangTime;
            case HittingApproachReportColumn.MaxHangTime:
                return HittingReportStatistic.MaxHangTime;
            case HittingApproachReportColumn.MinHangTime:
                return HittingReportStatistic.MinHangTime;
            case HittingApproachReportColumn.AvgBatSpeed:
                return HittingReportStatistic.AverageBatSpeed;
            case HittingApproachReportColumn.MaxBatSpeed:
                return HittingReportStatistic.MaxBatSpeed;
            case HittingApproachReportColumn.MinBatSpeed:
                return HittingReportStatistic.MinBatSpeed;
            case HittingApproachReportColumn.AvgHitSpinRate:
                return HittingReportStatistic.AverageHitSpinRate;
            case HittingApproachReportColumn.MaxHitSpinRate:
                return HittingReportStatistic.MaxHitSpinRate;
            case HittingApproachReportColumn.MinHitSpinRate:
                return HittingReportStatistic.MinHitSpinRate;
            case HittingApproachReportColumn.GroundBalls:
                return HittingReportStatistic.GroundBallCount;
            case HittingApproachReportColumn.FlyBalls:
                return HittingReportStatistic.FlyBallCount;
            case HittingApproachReportColumn.LineDrives:
                return HittingReportStatistic.LineDriveCount;
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a fielding-report column to a fielding statistic. Infield and outfield variants of
    /// direction, angle, hang time, distance and speed map to distinct members and must not be
    /// swapped.
    /// </summary>
    public static FieldingReportStatistic ToFieldingReportStatistic(this FieldingReportColumn value) {
        switch (value) {
            case FieldingReportColumn.TotalGroundballs:
                return FieldingReportStatistic.GroundBallTotal;
            case FieldingReportColumn.OutfieldGroundballs:
                return FieldingReportStatistic.OutfieldGroundBall;
            case FieldingReportColumn.InfieldGroundballs:
                return FieldingReportStatistic.InfieldGroundBall;
            case FieldingReportColumn.LineDrives:
                return FieldingReportStatistic.LineDriveTotal;
            case FieldingReportColumn.HbpLaunchAngle:
                return FieldingReportStatistic.HitByPitchLaunchAngle;
            case FieldingReportColumn.OutfieldLaunchAngle:
                return FieldingReportStatistic.OutfieldLineDriveLaunchAngle;
            case FieldingReportColumn.InfieldLaunchAngle:
                return FieldingReportStatistic.InfieldLineDriveLaunchAngle;
            case FieldingReportColumn.FlyBalls:
                return FieldingReportStatistic.FlyBallTotal;
            case FieldingReportColumn.PopUps:
                return FieldingReportStatistic.PopUpTotal;
            case FieldingReportColumn.TotalBalls:
                return FieldingReportStatistic.TotalBallInPlay;
            case FieldingReportColumn.LeftFieldPercent:
                return FieldingReportStatistic.BipLeftFieldPercentage;
            case FieldingReportColumn.CenterFieldPercent:
                return FieldingReportStatistic.BipCenterFieldPercentage;
            case FieldingReportColumn.RightFieldPercent:
                return FieldingReportStatistic.BipRightFieldPercentage;
            case FieldingReportColumn.AvgHbpAngle:
                return FieldingReportStatistic.CatcherBatterHitByPitchAngle;
            case FieldingReportColumn.AvgPopAngle:
                return FieldingReportStatistic.CatcherPopUpAngle;
            case FieldingReportColumn.AvgGroundAngle:
                return FieldingReportStatistic.CatcherGroundBallAngle;
            case FieldingReportColumn.AvgLineAngle:
                return FieldingReportStatistic.CatcherLineDriveAngle;
            case FieldingReportColumn.AvgFlyAngle:
                return FieldingReportStatistic.CatcherFlyBallAngle;
            case FieldingReportColumn.TotalBuntAttempts:
                return FieldingReportStatistic.BatterBuntAttempt;
            // AvgCatcherDistance and AvgFielderDistance map to the Batter-prefixed distances.
            // AvgFielderDist further down maps to FielderDistance. These are three different
            // statistics.
            case FieldingReportColumn.AvgCatcherDistance:
                return FieldingReportStatistic.BatterCatcherDistance;
            case FieldingReportColumn.AvgFielderDistance:
                return FieldingReportStatistic.BatterFielderDistance;
            case FieldingReportColumn.AvgCatcherFielderDistance:
                return FieldingReportStatistic.CatcherFielderDistance;
            case FieldingReportColumn.AvgCatcherReleaseTime:
                return FieldingReportStatistic.CatcherReleaseTime;
            case FieldingReportColumn.AvgCatchTime:
                return FieldingReportStatistic.CatchTime;
            case FieldingReportColumn.AvgFielderMoveTime:
                return FieldingReportStatistic.FielderMoveTime;
            case FieldingReportColumn.AvgFielderDist:
                return FieldingReportStatistic.FielderDistance;
            case FieldingReportColumn.AvgFielderDir:
                return FieldingReportStatistic.FielderDirectionAngle;
            case FieldingReportColumn.AvgFielderArrivalPos:
                return FieldingReportStatistic.AverageFielderArrivalPosition;
            case FieldingReportColumn.AvgExitAngleInfield:
                return FieldingReportStatistic.InfieldHitExitAngle;
            case FieldingReportColumn.AvgHangTimeInfield:
                return FieldingReportStatistic.InfieldHangTime;
            case FieldingReportColumn.AvgHitDistInfield:
                return FieldingReportStatistic.InfieldHitDistance;
            case FieldingReportColumn.AvgHitSpeedInfield:
                return FieldingReportStatistic.InfieldHitSpeed;
            case FieldingReportColumn.AvgDirAngleCatcher:
                return FieldingReportStatistic.CatcherDirectionAngle;
            case FieldingReportColumn.SameDirection:
                return FieldingReportStatistic.InfieldSameDirection;
            case FieldingReportColumn.StraightDir:
                return FieldingReportStatistic.InfieldStraightDirection;
            case FieldingReportColumn.OppositeDir:
                return FieldingReportStatistic.InfieldOppositeDirection;
            case FieldingReportColumn.DowntheFoulLine:
                return FieldingReportStatistic.InfieldDownTheFoulLine;
            case FieldingReportColumn.AllPitchesCatcher:
                return FieldingReportStatistic.CatcherAllPitch;
            case FieldingReportColumn.BunttotalSolids:
                return FieldingReportStatistic.BatterBuntTotalSolid;
            case FieldingReportColumn.BuntBarrelDist:
                return FieldingReportStatistic.BatterBuntBarrelDistance;
            // Bunt columns here map to Batter-prefixed members of the fielding statistic. This is
            // separate from the bunt-attempts mapping further down, which targets
            // BuntsReportStatistic.
            case FieldingReportColumn.BuntClassifiedasSolids:
                return FieldingReportStatistic.BatterBuntClassifiedMetalBarrel;
            case FieldingReportColumn.BuntCatchrate:
                return FieldingReportStatistic.BatterBuntCatchRate;
            case FieldingReportColumn.BuntApprovedrate:
                return FieldingReportStatistic.BatterBuntApproved;
            case FieldingReportColumn.BuntResultingErrors:
                return FieldingReportStatistic.BatterBuntResultingError;
            case FieldingReportColumn.DroppedThirdHitPercent:
                return FieldingReportStatistic.BatterDropThirdHit;
            case FieldingReportColumn.BuntBarrelPerc:
                return FieldingReportStatistic.BatterBuntBarrelPercent;
            case FieldingReportColumn.BuntClassifiedSolidsPerc:
                return FieldingReportStatistic.BatterBuntClassifiedSoldPercent;
            case FieldingReportColumn.PercBuntCatchrate:
                return FieldingReportStatistic.BatterBuntCatchRatePercentage;
            case FieldingReportColumn.PercBuntApprovedrate:
                return FieldingReportStatistic.BatterBuntApprovedPercentage;
            case FieldingReportColumn.PercBuntResultingErrors:
                return FieldingReportStatistic.BatterBuntResultingErrorPercentage;
            case FieldingReportColumn.MaxHbpAngle:
                return FieldingReportStatistic.MaxCatcherBatterHitByPitchAngle;
            case FieldingReportColumn.MaxPopAngle:
                return FieldingReportStatistic.MaxCatcherPopUpAngle;
            case FieldingReportColumn.MaxGroundAngle:
                return FieldingReportStatistic.MaxCatcherGroundBallAngle;
            case FieldingReportColumn.MaxLineAngle:
                return FieldingReportStatistic.MaxCatcherLineDriveAngle;
            case FieldingReportColumn.MaxFlyAngle:
                return FieldingReportStatistic.MaxCatcherFlyBallAngle;
            case FieldingReportColumn.MaxCatcherDistance:
                return FieldingReportStatistic.MaxBatterCatcherDistance;
            case FieldingReportColumn.MaxFielderDistance:
                return FieldingReportStatistic.MaxBatterFielderDistance;
            case FieldingReportColumn.MaxCatcherFielderDistance:
                return FieldingReportStatistic.MaxCatcherFielderDistance;
            case FieldingReportColumn.MaxCatcherReleaseTime:
                return FieldingReportStatistic.MaxCatcherReleaseTime;
            case FieldingReportColumn.MaxCatchTime:
                return FieldingReportStatistic.MaxCatchTime;
            case FieldingReportColumn.MaxFielderMoveTime:
                return FieldingReportStatistic.MaxFielderMoveTime;
            case FieldingReportColumn.MaxFielderDist:
                return FieldingReportStatistic.MaxFielderDistance;
            case FieldingReportColumn.MaxFielderDir:
                return FieldingReportStatistic.MaxFielderDirectionAngle;
            case FieldingReportColumn.MaxFielderArrivalPos:
                return FieldingReportStatistic.MaxFielderArrivalPosition;
            case FieldingReportColumn.MaxExitAngleInfield:
                return FieldingReportStatistic.MaxInfieldHitExitAngle;
            case FieldingReportColumn.MaxHangTimeInfield:
                return FieldingReportStatistic.MaxInfieldHangTime;
            case FieldingReportColumn.MaxHitDistInfield:
                return FieldingReportStatistic.MaxInfieldHitDistance;
            case FieldingReportColumn.MaxHitSpeedInfield:
                return FieldingReportStatistic.MaxInfieldHitSpeed;
            case FieldingReportColumn.MaxDirAngleCatcher:
                return FieldingReportStatistic.MaxCatcherDirectionAngle;
            case FieldingReportColumn.MinHbpAngle:
                return FieldingReportStatistic.MinCatcherBatterHitByPitchAngle;
            case FieldingReportColumn.MinPopAngle:
                return FieldingReportStatistic.MinCatcherPopUpAngle;
            case FieldingReportColumn.MinGroundAngle:
                return FieldingReportStatistic.MinCatcherGroundBallAngle;
            case FieldingReportColumn.MinLineAngle:
                return FieldingReportStatistic.MinCatcherLineDriveAngle;
            case FieldingReportColumn.MinFlyAngle:
                return FieldingReportStatistic.MinCatcherFlyBallAngle;
            case FieldingReportColumn.MinCatcherDistance:
                return FieldingReportStatistic.MinBatterCatcherDistance;
            case FieldingReportColumn.MinFielderDistance:
                return FieldingReportStatistic.MinBatterFielderDistance;
            case FieldingReportColumn.MinCatcherFielderDistance:
                return FieldingReportStatistic.MinCatcherFielderDistance;
            case FieldingReportColumn.MinCatcherReleaseTime:
                return FieldingReportStatistic.MinCatcherReleaseTime;
            case FieldingReportColumn.MinCatchTime:
                return FieldingReportStatistic.MinCatchTime;
            case FieldingReportColumn.MinFielderMoveTime:
                return FieldingReportStatistic.MinFielderMoveTime;
            case FieldingReportColumn.MinFielderDist:
                return FieldingReportStatistic.MinFielderDistance;
            case FieldingReportColumn.MinFielderDir:
                return FieldingReportStatistic.MinFielderDirectionAngle;
            case FieldingReportColumn.MinFielderArrivalPos:
                return FieldingReportStatistic.MinFielderArrivalPosition;
            case FieldingReportColumn.MinExitAngleInfield:
                return FieldingReportStatistic.MinInfieldHitExitAngle;
            case FieldingReportColumn.MinHangTimeInfield:
                return FieldingReportStatistic.MinInfieldHangTime;
            case FieldingReportColumn.MinHitDistInfield:
                return FieldingReportStatistic.MinInfieldHitDistance;
            case FieldingReportColumn.MinHitSpeedInfield:
                return FieldingReportStatistic.MinInfieldHitSpeed;
            case FieldingReportColumn.MinDirAngleCatcher:
                return FieldingReportStatistic.MinCatcherDirectionAngle;
            // The Outfield-suffixed direction columns map to the Outfield-prefixed statistics. The
            // unsuffixed ones above map to the Infield-prefixed statistics.
            case FieldingReportColumn.SameDirectionOutfield:
                return FieldingReportStatistic.OutfieldSameDirection;
            case FieldingReportColumn.StraightDirOutfield:
                return FieldingReportStatistic.OutfieldStraightDirection;
            case FieldingReportColumn.OppositeDirOutfield:
                return FieldingReportStatistic.OutfieldOppositeDirection;
            case FieldingReportColumn.DowntheFoulLineOutfield:
                return FieldingReportStatistic.OutfieldDownTheFoulLine;
            case FieldingReportColumn.AvgExitAngleOutfield:
                return FieldingReportStatistic.OutfieldHitExitAngle;
            case FieldingReportColumn.AvgHangTimeOutfield:
                return FieldingReportStatistic.OutfieldHangTime;
            case FieldingReportColumn.AvgHitDistOutfield:
                return FieldingReportStatistic.OutfieldHitDistance;
            case FieldingReportColumn.AvgHitSpeedOutfield:
                return FieldingReportStatistic.OutfieldHitSpeed;
            case FieldingReportColumn.AllPitchesFielder:
                return FieldingReportStatistic.FielderAllPitch;
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a plate-discipline column to its statistic. InPlaySwings maps to ReachedBase, and Swing
    /// maps to SwingAttempts.
    /// </summary>
    public static PlateDisciplineReportStatistic ToPlateDisciplineReportStatistic(this PlateDisciplineReportColumn value) {
        switch (value) {
            case PlateDisciplineReportColumn.Strike:
                return PlateDisciplineReportStatistic.Strike;
            case PlateDisciplineReportColumn.CalledStrike:
                return PlateDisciplineReportStatistic.CalledStrike;
            case PlateDisciplineReportColumn.NonCalledStrikes:
                return PlateDisciplineReportStatistic.NonCalledStrike;
            case PlateDisciplineReportColumn.Swing:
                return PlateDisciplineReportStatistic.SwingAttempts;
            case PlateDisciplineReportColumn.SwingStrike:
                return PlateDisciplineReportStatistic.SwingingStrike;
            case PlateDisciplineReportColumn.InPlaySwings:
                return PlateDisciplineReportStatistic.ReachedBase;
            case PlateDisciplineReportColumn.Contact:
                return PlateDisciplineReportStatistic.Contact;
            case PlateDisciplineReportColumn.Foul:
                return PlateDisciplineReportStatistic.Foul;
            case PlateDisciplineReportColumn.Whiff:
                return PlateDisciplineReportStatistic.Whiff;
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a ball-in-play column to its statistic. Apart from Bip, which maps to InPlay, each
    /// column maps to the member of the same name.
    /// </summary>
    public static BipReportStatistic ToBipReportStatistic(this BallInPlayReportColumn value) {
        switch (value) {
            case BallInPlayReportColumn.Bip:
                return BipReportStatistic.InPlay;
            case BallInPlayReportColumn.LeftSide:
                return BipReportStatistic.LeftSide;
            case BallInPlayReportColumn.LeftCenter:
                return BipReportStatistic.LeftCenter;
            case BallInPlayReportColumn.Center:
                return BipReportStatistic.Center;
            case BallInPlayReportColumn.RightCenter:
                return BipReportStatistic.RightCenter;
            case BallInPlayReportColumn.RightSide:
                return BipReportStatistic.RightSide;
            case BallInPlayReportColumn.Bunt:
                return BipReportStatistic.Bunt;
            case BallInPlayReportColumn.Straight:
                return BipReportStatistic.Straight;
            case BallInPlayReportColumn.Opposite:
                return BipReportStatistic.Opposite;
            case BallInPlayReportColumn.DownTheLineSame:
                return BipReportStatistic.DownTheLineSame;
            case BallInPlayReportColumn.DownTheLineGap:
                return BipReportStatistic.DownTheLineGap;
            case BallInPlayReportColumn.Mishit:
                return BipReportStatistic.Mishit;
            case BallInPlayReportColumn.GroundBall:
                return BipReportStatistic.GroundBall;
            case BallInPlayReportColumn.HardGroundBall:
                return BipReportStatistic.HardGroundBall;
            case BallInPlayReportColumn.FlyBall:
                return BipReportStatistic.FlyBall;
            case BallInPlayReportColumn.FlyBallDepth:
                return BipReportStatistic.FlyBallDepth;
            case BallInPlayReportColumn.HardFlyBall:
                return BipReportStatistic.HardFlyBall;
            case BallInPlayReportColumn.LineDrive:
                return BipReportStatistic.LineDrive;
            case BallInPlayReportColumn.MavinHeight:
                return BipReportStatistic.MavinHeight;
            case BallInPlayReportColumn.MavinDepth:
                return BipReportStatistic.MavinDepth;
            case BallInPlayReportColumn.ExItVelocity:
                return BipReportStatistic.ExItVelocity;
            case BallInPlayReportColumn.HardLineDrive:
                return BipReportStatistic.HardLineDrive;
            case BallInPlayReportColumn.PopUp:
                return BipReportStatistic.PopUp;
            case BallInPlayReportColumn.LaunchAngle:
                return BipReportStatistic.LaunchAngle;
            case BallInPlayReportColumn.Distance:
                return BipReportStatistic.Distance;
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a box-score column to a pitch box-score statistic. BaseballboxPitches and
    /// BaseballboxMaxFastballVelo both return Pitches, so a set of selected columns can yield the
    /// same statistic more than once. Callers that send a list should expect duplicates.
    /// </summary>
    public static PitchBoxscoreStatistic ToPitchBoxscoreStatistic(this BasicStatsReportColumn value) {
        switch (value) {
            case BasicStatsReportColumn.BaseballboxPitches:
            case BasicStatsReportColumn.BaseballboxMaxFastballVelo:
                return PitchBoxscoreStatistic.Pitches;
            case BasicStatsReportColumn.BaseballboxStrikePercentage:
                return PitchBoxscoreStatistic.StrikePercentage;
            case BasicStatsReportColumn.BaseballboxTotalBalls:
                return PitchBoxscoreStatistic.TotalBall;
            case BasicStatsReportColumn.BaseballboxTotalStrikes:
                return PitchBoxscoreStatistic.TotalStrike;
            case BasicStatsReportColumn.BaseballboxPlusFastballs:
                return PitchBoxscoreStatistic.PlusFastballs;
            case BasicStatsReportColumn.BaseballboxAvgFastballVelo:
                return PitchBoxscoreStatistic.AverageFastballVelocity;
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");

        }
    }

    /// <summary>
    /// Only the four hitter box-score columns are accepted, and all of them return GridBoxhitters.
    /// Selecting several of them yields the same statistic repeatedly. Any other column, including
    /// the pitch box-score columns handled above, throws.
    /// </summary>
    public static EventBoxscoreStatistic ToEventBoxscoreStatistic(this BasicStatsReportColumn value) {
        switch (value) {
            case BasicStatsReportColumn.BaseballboxHitters:
            case BasicStatsReportColumn.BaseballboxGamePk:
            case BasicStatsReportColumn.BaseballboxAtBats:
            case BasicStatsReportColumn.BaseballboxHits:
                return EventBoxscoreStatistic.GridBoxhitters;
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps basic-stats columns, including the Grid-prefixed box-score columns, to plate-appearance
    /// columns. The Baseballbox columns without the Grid prefix are not accepted here and throw.
    /// Route those through the two box-score methods above.
    /// </summary>
    public static PlateAppearanceReportColumns ToPlateAppearanceInBasicStatsReportStatistic(this BasicStatsReportColumn value) {
        switch (value) {
            case BasicStatsReportColumn.Hitters:
                return PlateAppearanceReportColumns.GridHitters;
            case BasicStatsReportColumn.GamePk:
                return PlateAppearanceReportColumns.GridGamePk;
            case BasicStatsReportColumn.Home:
                return PlateAppearanceReportColumns.Home;
            case BasicStatsReportColumn.HomeTeamName:
                return PlateAppearanceReportColumns.HomeTeamName;
            case BasicStatsReportColumn.Away:
                return PlateAppearanceReportColumns.Away;
            case BasicStatsReportColumn.AwayTeamName:
                return PlateAppearanceReportColumns.AwayTeamName;
            case BasicStatsReportColumn.Date:
                return PlateAppearanceReportColumns.Date;
            case BasicStatsReportColumn.P_Pitcher:
                return PlateAppearanceReportColumns.Pitcher;
            // The pitcher's throwing hand maps to PlayerOneThrows.
            case BasicStatsReportColumn.P_Pitcher_Throws:
                return PlateAppearanceReportColumns.PlayerOneThrows;
            case BasicStatsReportColumn.P_Batter:
                return PlateAppearanceReportColumns.Batter;
            // P_Batter_Hits maps to PlayerTwoThrows, the counterpart of the PlayerOneThrows
            // mapping above.
            case BasicStatsReportColumn.P_Batter_Hits:
                return PlateAppearanceReportColumns.PlayerTwoThrows;
            case BasicStatsReportColumn.Pitchers:
                return PlateAppearanceReportColumns.GridPitchers;
            case BasicStatsReportColumn.P_TaggedPitchType:
                return PlateAppearanceReportColumns.TaggedPitchType;
            case BasicStatsReportColumn.P_PitchCallDesc:
                return PlateAppearanceReportColumns.PitchCallDescription;
            case BasicStatsReportColumn.GridBaseballboxPitches:
                return PlateAppearanceReportColumns.GridPitches;
            case BasicStatsReportColumn.GridBaseballboxStrikePercentage:
                return PlateAppearanceReportColumns.GridStrikePerc;
            case BasicStatsReportColumn.GridBaseballboxTotalBalls:
                return PlateAppearanceReportColumns.GridTotalBalls;
            case BasicStatsReportColumn.GridBaseballboxTotalStrikes:
                return PlateAppearanceReportColumns.GridTotalStrikes;
            case BasicStatsReportColumn.GridBaseballboxPlusFastballs:
                return PlateAppearanceReportColumns.GridPlusFastballs;
            case BasicStatsReportColumn.GridBaseballboxAvgFastballVelo:
                return PlateAppearanceReportColumns.GridAvgFastballVelocity;
            case BasicStatsReportColumn.GridBaseballboxMaxFastballVelo:
                return PlateAppearanceReportColumns.GridMaxFastballVelocity;
            case BasicStatsReportColumn.GridBaseballboxAtBats:
                return PlateAppearanceReportColumns.GridAtBats;
            case BasicStatsReportColumn.GridBaseballboxHits:
                return PlateAppearanceReportColumns.GridHits;
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a plate-appearance column to the plate-appearance column set the service uses. Most
    /// members keep their name across the mapping. The exceptions are Numeir to Number and
    /// BallHandlerName to HandlerName, along with the cases below whose target name differs from
    /// the column name.
    /// </summary>
    public static PlateAppearanceReportColumns ToPlateAppearanceStatistic(this PlateAppearanceReportColumn value) {
        switch (value) {
            case PlateAppearanceReportColumn.Numeir: {
                return PlateAppearanceReportColumns.Number;
            }
            case PlateAppearanceReportColumn.InningId: {
                return PlateAppearanceReportColumns.InningId;
            }
            case PlateAppearanceReportColumn.InningNumber: {
                return PlateAppearanceReportColumns.InningNumber;
            }
            case PlateAppearanceReportColumn.InningHalf: {
                return PlateAppearanceReportColumns.InningHalf;
            }
            case PlateAppearanceReportColumn.Release: {
                return PlateAppearanceReportColumns.Release;
            }
            case PlateAppearanceReportColumn.AtBatId: {
                return PlateAppearanceReportColumns.AtBatId;
            }
            case PlateAppearanceReportColumn.AtBatNumber: {
                return PlateAppearanceReportColumns.AtBatNumber;
            }
            case PlateAppearanceReportColumn.PitchNumber: {
                return PlateAppearanceReportColumns.PitchNumber;
            }
            case PlateAppearanceReportColumn.Strikes: {
                return PlateAppearanceReportColumns.Strikes;
            }
            case PlateAppearanceReportColumn.Balls: {
                return PlateAppearanceReportColumns.Balls;
            }
            case PlateAppearanceReportColumn.Call: {
                return PlateAppearanceReportColumns.Call;
            }
            case PlateAppearanceReportColumn.PitchingResult: {
                return PlateAppearanceReportColumns.PitchingResult;
            }
            case PlateAppearanceReportColumn.PitchCallNum: {
                return PlateAppearanceReportColumns.PitchCallNum;
            }
            case PlateAppearanceReportColumn.PitchCall: {
                return PlateAppearanceReportColumns.PitchCall;
            }
            case PlateAppearanceReportColumn.AtBatEventNumber: {
                return PlateAppearanceReportColumns.AtBatEventNumber;
            }
            case PlateAppearanceReportColumn.AtBatEventId: {
                return PlateAppearanceReportColumns.AtBatEventId;
            }
            case PlateAppearanceReportColumn.Sequence: {
                return PlateAppearanceReportColumns.Sequence;
            }
            case PlateAppearanceReportColumn.OuterPlayId: {
                return PlateAppearanceReportColumns.OuterPlayId;
            }
            case PlateAppearanceReportColumn.Type: {
                return PlateAppearanceReportColumns.Type;
            }
            case PlateAppearanceReportColumn.PlayGroupId: {
                return PlateAppearanceReportColumns.PlayGroupId;
            }
            case PlateAppearanceReportColumn.PlayGroupNumber: {
                return PlateAppearanceReportColumns.PlayGroupNumber;
            }
            case PlateAppearanceReportColumn.PlayId: {
                return PlateAppearanceReportColumns.PlayId;
            }
            case PlateAppearanceReportColumn.ColumnNumber: {
                return PlateAppearanceReportColumns.ColumnNumber;
            }
            case PlateAppearanceReportColumn.BallId: {
                return PlateAppearanceReportColumns.BallId;
            }
            case PlateAppearanceReportColumn.BallHandler: {
                return PlateAppearanceReportColumns.BallHandler;
            }
            // HandlerName is also returned for PointsValue below, so two different columns can
            // produce the same target.
            case PlateAppearanceReportColumn.BallHandlerName: {
                return PlateAppearanceReportColumns.HandlerName;
            }
            case PlateAppearanceReportColumn.PlayDescr: {
                return PlateAppearanceReportColumns.PlayDescr;
            }
            case PlateAppearanceReportColumn.EventDesc: {
                return PlateAppearanceReportColumns.EventDesc;
            }
            case PlateAppearanceReportColumn.BallToGroup: {
                return PlateAppearanceReportColumns.BallToGroup;
            }
            case PlateAppearanceReportColumn.BallToGroupName: {
                return PlateAppearanceReportColumns.BallToGroupName;
            }
            case PlateAppearanceReportColumn.BallFromGroup: {
                return PlateAppearanceReportColumns.BallFromGroup;
            }
            case PlateAppearanceReportColumn.BallFromGroupName: {
                return PlateAppearanceReportColumns.BallFromGroupName;
            }
            case PlateAppearanceReportColumn.PointsValue: {
                return PlateAppearanceReportColumns.HandlerName;
            }
            case PlateAppearanceReportColumn.ConfidenceLevel: {
                return PlateAppearanceReportColumns.ConfidenceLevel;
            }
            case PlateAppearanceReportColumn.TagType: {
                return PlateAppearanceReportColumns.TagType;
            }
            case PlateAppearanceReportColumn.PlayerTwoThrows: {
                return PlateAppearanceReportColumns.PlayerTwoThrows;
            }
            case PlateAppearanceReportColumn.PlayerOneThrows: {
                return PlateAppearanceReportColumns.PlayerOneThrows;
            }
            case PlateAppearanceReportColumn.DateTime: {
                return PlateAppearanceReportColumns.DateTime;
            }
            case PlateAppearanceReportColumn.EndTime: {
                return PlateAppearanceReportColumns.EndTime;
            }
            case PlateAppearanceReportColumn.Timestamp: {
                return PlateAppearanceReportColumns.Timestamp;
            }
            // Inning maps to PitchingResult, the same target as the PitchingResult column.
            // Selecting both yields that target twice.
            case PlateAppearanceReportColumn.Inning: {
                return PlateAppearanceReportColumns.PitchingResult;
            }
            case PlateAppearanceReportColumn.AtBat: {
                return PlateAppearanceReportColumns.AtBat;
            }
            case PlateAppearanceReportColumn.AtBatEvent: {
                return PlateAppearanceReportColumns.AtBatEvent;
            }
            case PlateAppearanceReportColumn.Play: {
                return PlateAppearanceReportColumns.Play;
            }
            case PlateAppearanceReportColumn.PlayGroup: {
                return PlateAppearanceReportColumns.PlayGroup;
            }
            case PlateAppearanceReportColumn.Ball: {
                return PlateAppearanceReportColumns.Ball;
            }
            case PlateAppearanceReportColumn.Tag: {
                return PlateAppearanceReportColumns.Tag;
            }
            case PlateAppearanceReportColumn.Handler: {
                return PlateAppearanceReportColumns.Handler;
            }
            case PlateAppearanceReportColumn.Group: {
                return PlateAppearanceReportColumns.Group;
            }
            default: {
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
            }
        }
    }

    /// <summary>
    /// Maps a pitch-summary cell to one statistic. The column (player, pitcher, balls, or a pitch
    /// type with or without Plus) picks the outer case, and pitchResult picks the row inside it.
    /// Every column covers the same seven PitchResult rows. An unknown row throws from the inner
    /// switch and an unknown column throws from the outer one. Only the Pitcher and StrikesBalls
    /// columns read role.
    /// </summary>
    public static PitchSummaryReportStatistic ToPitchSummaryReportStatistic(this PitchSummaryReportColumn value, PitchSummaryReportRow.PitchResult pitchResult, string role) {
        switch (value) {
            case PitchSummaryReportColumn.Player: {
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.Batter;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.StrikesBatter;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayBatter;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeBatter;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionBatter;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneBatter;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneBatter;
                    }
                    default: {
                        // This and the other inner default cases print the pitchResult type name
                        // next to the column value, not the row value.
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            // Each row picks between two statistics based on whether the player is ahead for the
            // given role. For example, the Balls row gives Pitcher when ahead and
            // StrikesPitcherBall otherwise. StrikesBalls below uses the same pairs in the opposite
            // order.
            case PitchSummaryReportColumn.Pitcher: {
                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        // IsPlayerAhead is called again in every row. Only the row that is reached
                        // evaluates it, so exactly one call is made per mapping.
                        return isPlayerAhead ? PitchSummaryReportStatistic.Pitcher : PitchSummaryReportStatistic.StrikesPitcherBall;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.StrikesPitcher : PitchSummaryReportStatistic.StrikesBatterBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.InPlayPitcher : PitchSummaryReportStatistic.InPlayPitcherBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.TaggedPitchTypePitcher : PitchSummaryReportStatistic.TaggedPitchTypePitcherBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.PitchCallDescriptionPitcher : PitchSummaryReportStatistic.PitchCallDescriptionPitcherBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.OutsideStrikeZonePitcher : PitchSummaryReportStatistic.OutsideStrikeZonePitcherBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.InsideStrikeZonePitcher : PitchSummaryReportStatistic.InsideStrikeZonePitcherBalls;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.Balls: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.Balls;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.StrikesBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeBall;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionBallCount;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneBall;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            // Mirror of the Pitcher column. For each row the two branches are swapped, so for any
            // one role Pitcher and StrikesBalls always request different members of the same pair.
            // Changing a pair in one column without the other breaks this.
            case PitchSummaryReportColumn.StrikesBalls: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        // When ahead this returns StrikesPitcherBall; when not ahead it returns
                        // Pitcher. That is the reverse of the Pitcher column's Balls row.
                        return isPlayerAhead ? PitchSummaryReportStatistic.StrikesPitcherBall : PitchSummaryReportStatistic.Pitcher;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.StrikesBatterBalls : PitchSummaryReportStatistic.StrikesPitcher;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.InPlayPitcherBalls : PitchSummaryReportStatistic.InPlayPitcher;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.TaggedPitchTypePitcherBalls : PitchSummaryReportStatistic.TaggedPitchTypePitcher;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.PitchCallDescriptionPitcherBalls : PitchSummaryReportStatistic.PitchCallDescriptionPitcher;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.OutsideStrikeZonePitcherBalls : PitchSummaryReportStatistic.OutsideStrikeZonePitcher;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        var isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                        return isPlayerAhead ? PitchSummaryReportStatistic.InsideStrikeZonePitcherBalls : PitchSummaryReportStatistic.InsideStrikeZonePitcher;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            // The pitch-type columns below are not role dependent. Each maps its seven rows to
            // fixed members whose names join the row (Strikes, InPlay, TaggedPitchType,
            // PitchCallDescription, OutsideStrikeZone, InsideStrikeZone) with the pitch type. The
            // word order inside those member names is not uniform, so copy the exact member rather
            // than building a name from the pattern.
            case PitchSummaryReportColumn.Fastball: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.FastballBall;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.StrikesFastballBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayBallsFastballBall;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeFastballBall;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionFastballBall;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneFastballBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneFastballBall;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            // The Plus variant maps to separate members, usually with a Plus suffix. Its Strikes
            // row uses a name like FastballPlusBalls rather than a Strikes prefix.
            case PitchSummaryReportColumn.FastballPlus: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.FastballBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.FastballPlusBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayBalsFastballBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeFastballBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionFastballBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneFastballBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneFastballBallPlus;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.Play: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.PlayBall;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.StrikesPlayBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayPlayBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypePlayBall;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionPlayBallsCount;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZonePlayBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZonePlayBalls;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.PlayPlus: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.PlayBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.PlayPlusBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayPlayBallsPluss;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypePlayBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionPlayBallCountPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZonePlayBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZonePlayPlusBalls;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.Change: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.ChangeBall;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.StrikesChangeBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayChangeBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeChangeBall;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionChangeBallCount;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneBallChange;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneChangeBall;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.ChangePlus: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.ChangeBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.ChangePlusPlusBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayChangeBallsPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeChangeBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionChangeBallCountPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneChangeBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneChangeBallsPlus;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.Slider: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.SliderBall;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.StrikesSliderBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlaySliderBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeSliderBall;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionSliderBall;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneBallSlider;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneSliderBall;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.SliderPlus: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.SliderBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.SliderPlusBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlaySliderBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeSliderBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionSliderBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneSliderBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneSliderBallsPlus;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            // The 1_1_0 column names map to Dot-named members for most rows. The Swings row is the
            // exception and keeps the _1_1_0 spelling.
            case PitchSummaryReportColumn.Change1_1_0: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.ChangeDotBall;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.StrikesChangeDotBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayChangeDotBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeChange_1_1_0;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionChangeDotBallsCount;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneDotChangeBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneChangeDotBall;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.Change_1_1_0Plus: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.ChangeDotBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.ChangeDotPlusPlusBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayChangeDotBallsPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeChange_1_1_0Plus;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionChangeDotBallCountPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneChangeDotBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneChangeDotBallsPlus;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.Double1_1_0: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.DoubleDotBall;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.StrikesDoubleDotBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayDoubleDotBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeDouble_1_1_0;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionDoubleDotBallsCount;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneDotDoubleBall;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneDoubleDotBall;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.Double_1_1_0Plus: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.DoubleDotBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.DoubleDotPlusPlusBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayDoubleDotBallsPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeDouble_1_1_0Plus;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionDoubleDotBallCountPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneDoubleDotBallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneDoubleDotBallsPlus;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.Split2_0_1_1_0: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.Split2_0_1_1_0Balls;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.StrikesSplit2_0_1_1_0Balls;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlaySplit2_0_1_1_0Balls;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeSplit2_0_1_1_0Balls;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionSplit2_0_1_1_0BallsCount;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneSplit2_0_1_1_0Balls;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneSplit2_0_1_1_0Balls;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.Split2_0_1_1_0Plus: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.Split2_0_1_1_0BallsPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.Split2_0_1_1_0PlusBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlaySplit2_0_1_1_0BallPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeSplit2_0_1_1_0BallsPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionSplit2_0_1_1_0BallCountPlus;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneSplit2_0_1_1_0PlusBalls;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneSplit2_0_1_1_0BallsPlus;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            // Single and SinglePlus map to the Delay2_0_1_1_0 family, not to Single-named members.
            case PitchSummaryReportColumn.Single: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.Delay2_0_1_1_0;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        return PitchSummaryReportStatistic.StrikesDelay2_0_1_1_0;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayDelay2_0_1_1_0;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeDelay2_0_1_1_0;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionDelay2_0_1_1_0Count;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneDelay2_0_1_1_0;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneDelay2_0_1_1_0;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            case PitchSummaryReportColumn.SinglePlus: {

                switch (pitchResult) {
                    case PitchSummaryReportRow.PitchResult.Balls: {
                        return PitchSummaryReportStatistic.Delay2_0_1_1_0Plus;
                    }
                    case PitchSummaryReportRow.PitchResult.Strikes: {
                        // The Strikes row of SinglePlus uses the member spelled with a double s,
                        // which is distinct from Delay2_0_1_1_0Plus in the Balls row.
                        return PitchSummaryReportStatistic.Delay2_0_1_1_0Pluss;
                    }
                    case PitchSummaryReportRow.PitchResult.InPlay: {
                        return PitchSummaryReportStatistic.InPlayDelay2_0_1_1_0Plus;
                    }
                    case PitchSummaryReportRow.PitchResult.Swings: {
                        return PitchSummaryReportStatistic.TaggedPitchTypeDelay2_0_1_1_0Plus;
                    }
                    case PitchSummaryReportRow.PitchResult.TotalPitches: {
                        return PitchSummaryReportStatistic.PitchCallDescriptionDelayPlus2_0_1_1_0Count;
                    }
                    case PitchSummaryReportRow.PitchResult.OutsideStrikeZone: {
                        return PitchSummaryReportStatistic.OutsideStrikeZoneDelay2_0_1_1_0Plus;
                    }
                    case PitchSummaryReportRow.PitchResult.InsideStrikeZone: {
                        return PitchSummaryReportStatistic.InsideStrikeZoneDelay2_0_1_1_0Plus;
                    }
                    default: {
                        throw new NotSupportedException($"{pitchResult.GetType().Name} '{value}' is not supported.");
                    }
                }
            }
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a catcher throwing column to its statistic. Columns for first, second and third base go
    /// to members named by base. The PO-first columns map to the DeadFirstBase ball-time members.
    /// </summary>
    public static ThrowingReportStatistic ToThrowingReportStatistic(this ThrowingReportColumn value) {
        switch (value) {
            case ThrowingReportColumn.TotalThrows:
                return ThrowingReportStatistic.All;
            case ThrowingReportColumn.TotalFirstThrows:
                return ThrowingReportStatistic.FirstThrowAll;
            case ThrowingReportColumn.TotalSecondThrows:
                return ThrowingReportStatistic.SecondThrowAll;
            case ThrowingReportColumn.TotalStolen:
                return ThrowingReportStatistic.StolenAll;
            case ThrowingReportColumn.Avgpoptime:
                return ThrowingReportStatistic.AveragePopTime;
            case ThrowingReportColumn.Fastpoptime:
                return ThrowingReportStatistic.FastestPopTime;
            case ThrowingReportColumn.AvgReleasetime:
                return ThrowingReportStatistic.AverageRelease;
            case ThrowingReportColumn.FastReleasetime:
                return ThrowingReportStatistic.FastestRelease;
            case ThrowingReportColumn.Avgtimetofirst:
                return ThrowingReportStatistic.AverageTimeToFirstBaseFromTheCatcherStanceAll;
            case ThrowingReportColumn.AvgBalltimefirst:
                return ThrowingReportStatistic.AverageBallTimeToFirstBaseAll;
            case ThrowingReportColumn.FastBalltimefirst:
                return ThrowingReportStatistic.FastestBallTimeToFirstBaseAll;
            case ThrowingReportColumn.Avgspeedfirst:
                return ThrowingReportStatistic.AverageThrowSpeedFirstBase;
            case ThrowingReportColumn.FastSpeedfirst:
                return ThrowingReportStatistic.FastestThrowSpeedFirstBase;
            case ThrowingReportColumn.Avgtimetosec:
                return ThrowingReportStatistic.AverageTimeToSecondBaseFromTheCatcherStanceAll;
            case ThrowingReportColumn.Avgballtimesec:
                return ThrowingReportStatistic.AverageBallTimeToSecondBaseFromTheCatcherStanceAll;
            case ThrowingReportColumn.FastBalltimesec:
                return ThrowingReportStatistic.FastestBallTimeToSecondBaseFromTheCatcherStanceAll;
            case ThrowingReportColumn.AvgspeedSec:
                return ThrowingReportStatistic.AverageThrowSpeedSecondBase;
            case ThrowingReportColumn.FastSpeedSec:
                return ThrowingReportStatistic.FastestThrowSpeedSecondBase;
            case ThrowingReportColumn.Avgtimetothird:
                return ThrowingReportStatistic.AverageTimeToDeadThirdBaseFromTheCatcherStanceAll;
            case ThrowingReportColumn.Avgballtimethird:
                return ThrowingReportStatistic.AverageBallTimeToDeadThirdBaseFromTheCatcherStanceAll;
            case ThrowingReportColumn.FastBalltimethird:
                return ThrowingReportStatistic.FastestBallTimeToDeadThirdBaseFromTheCatcherStanceAll;
            case ThrowingReportColumn.AvgSpeedThird:
                return ThrowingReportStatistic.AverageThrowSpeedThirdBase;
            case ThrowingReportColumn.FastSpeedThird:
                return ThrowingReportStatistic.FastestThrowSpeedThirdBase;
            case ThrowingReportColumn.AvgBallTimeToPOFirst:
                return ThrowingReportStatistic.AverageBallTimeToDeadFirstBaseFromTheCatcherStanceAll;
            case ThrowingReportColumn.FastestBallTimeToPOFirst:
                return ThrowingReportStatistic.FastestBallTimeToDeadFirstBaseFromTheCatcherStanceAll;
            default:
                throw new NotSupportedException($"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a baserunning column to its statistic. Role matters only for the max and min pop time,
    /// base release time and first-base throw speed columns. For these, being ahead swaps the
    /// direction: Max becomes the Fast or Min member, and Min becomes the Max member. A Max column
    /// and its Min column therefore always request opposite members for the same role.
    /// </summary>
    public static BaseRunningStatistic ToBaserunningReportStatistic(this BaserunningReportColumn value,string role) {
        switch (value) {
            case BaserunningReportColumn.Attempts:
                return BaseRunningStatistic.StealAttempts;
            case BaserunningReportColumn.Steals:
                return BaseRunningStatistic.Steal;
            case BaserunningReportColumn.StealPercentage:
                return BaseRunningStatistic.StealPercentage;
            case BaserunningReportColumn.StealPerAttempt:
                return BaseRunningStatistic.StealsPerAttempt;
            case BaserunningReportColumn.PopTime:
                return BaseRunningStatistic.AveragePopTime;
            case BaserunningReportColumn.FirstBaseTime:
                return BaseRunningStatistic.AverageFirstBaseRelease;
            case BaserunningReportColumn.SecondBaseTime:
                return BaseRunningStatistic.Average2BRelease;
            case BaserunningReportColumn.ThirdBaseTime:
                return BaseRunningStatistic.Average3BRelease;
            case BaserunningReportColumn.FirstBaseThrowSpeed:
                return BaseRunningStatistic.AverageThrowSpeed1B;
            case BaserunningReportColumn.SecondBaseThrowSpeed:
                return BaseRunningStatistic.AverageThrowSpeed2B;
            case BaserunningReportColumn.ThirdBaseThrowSpeed:
                return BaseRunningStatistic.AverageThrowSpeed3B;
            // For example, when the player is ahead, MaxPopTimes gives FastPopTime and MinPopTimes
            // gives MaxPopTime. When not ahead, they give MaxPopTime and FastPopTime respectively.
            case BaserunningReportColumn.MaxPopTimes: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? BaseRunningStatistic.FastPopTime : BaseRunningStatistic.MaxPopTime;
            }
            case BaserunningReportColumn.MaxFirstBaseTime: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? BaseRunningStatistic.FastFirstBaseRelease : BaseRunningStatistic.MaxFirstBaseRelease;
            }
            case BaserunningReportColumn.MaxSecondBaseTime: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? BaseRunningStatistic.Fast2BRelease : BaseRunningStatistic.Max2BRelease;
            }
            case BaserunningReportColumn.MaxThirdBaseTime: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? BaseRunningStatistic.Fast3BRelease : BaseRunningStatistic.Max3BRelease;
            }
            // Throw speed to first base flips with role. The second and third base throw speed
            // columns below do not, and always map Max to Max and Min to Min.
            case BaserunningReportColumn.MaxFirstBaseThrowSpeed: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? BaseRunningStatistic.MinThrowSpeed1B : BaseRunningStatistic.MaxThrowSpeed1B;
            }
            case BaserunningReportColumn.MaxSecondBaseThrowSpeed:
                return BaseRunningStatistic.MaxThrowSpeed2B;
            case BaserunningReportColumn.MaxThirdBaseThrowSpeed:
                return BaseRunningStatistic.MaxThrowSpeed3B;
            // Opposite branch order to MaxPopTimes above. Keep the two in step.
            case BaserunningReportColumn.MinPopTimes: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? BaseRunningStatistic.MaxPopTime : BaseRunningStatistic.FastPopTime;
            }
            case BaserunningReportColumn.MinFirstBaseTime: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? BaseRunningStatistic.MaxFirstBaseRelease : BaseRunningStatistic.FastFirstBaseRelease;
            }
            case BaserunningReportColumn.MinSecondBaseTime: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? BaseRunningStatistic.Max2BRelease : BaseRunningStatistic.Fast2BRelease;
            }
            case BaserunningReportColumn.MinThirdBaseTime: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? BaseRunningStatistic.Max3BRelease : BaseRunningStatistic.Fast3BRelease;
            }
            case BaserunningReportColumn.MinFirstBaseThrowSpeed: {
                bool isPlayerAhead = PlayerFilter.IsPlayerAhead(role);
                return isPlayerAhead ? BaseRunningStatistic.MaxThrowSpeed1B : BaseRunningStatistic.MinThrowSpeed1B;
            }
            case BaserunningReportColumn.MinSecondBaseThrowSpeed:
                return BaseRunningStatistic.MinThrowSpeed2B;
            case BaserunningReportColumn.MinThirdBaseThrowSpeed:
                return BaseRunningStatistic.MinThrowSpeed3B;
            // Pickoff, base-advance, steal-to-third and tagged-out columns keep their numeric
            // suffix (1 to 5, or 1B to 5B) across the mapping.
            case BaserunningReportColumn.PickoffTo1B1:
                return BaseRunningStatistic.PickoffTo1B1;
            case BaserunningReportColumn.PickoffTo1B2:
                return BaseRunningStatistic.PickoffTo1B2;
            case BaserunningReportColumn.PickoffTo1B3:
                return BaseRunningStatistic.PickoffTo1B3;
            case BaserunningReportColumn.PickoffTo1B4:
                return BaseRunningStatistic.PickoffTo1B4;
            case BaserunningReportColumn.PickoffTo1B5:
                return BaseRunningStatistic.PickoffTo1B5;
            case BaserunningReportColumn.PickoffTo2B1:
                return BaseRunningStatistic.PickoffTo2B1;
            case BaserunningReportColumn.PickoffTo2B2:
                return BaseRunningStatistic.PickoffTo2B2;
            case BaserunningReportColumn.PickoffTo2B3:
                return BaseRunningStatistic.PickoffTo2B3;
            case BaserunningReportColumn.PickoffTo2B4:
                return BaseRunningStatistic.PickoffTo2B4;
            case BaserunningReportColumn.PickoffTo2B5:
                return BaseRunningStatistic.PickoffTo2B5;
            case BaserunningReportColumn.PickoffTo3B1:
                return BaseRunningStatistic.PickoffTo3B1;
            case BaserunningReportColumn.PickoffTo3B2:
                return BaseRunningStatistic.PickoffTo3B2;
            case BaserunningReportColumn.PickoffTo3B3:
                return BaseRunningStatistic.PickoffTo3B3;
            case BaserunningReportColumn.PickoffTo3B4:
                return BaseRunningStatistic.PickoffTo3B4;
            case BaserunningReportColumn.PickoffTo3B5:
                return BaseRunningStatistic.PickoffTo3B5;
            case BaserunningReportColumn.AverageFirstBase:
                return BaseRunningStatistic.AverageElapsedTime1B;
            case BaserunningReportColumn.AverageSecondBase:
                return BaseRunningStatistic.AverageElapsedTime2B;
            case BaserunningReportColumn.AverageThirdBase:
                return BaseRunningStatistic.AverageElapsedTime3B;
            // The home elapsed-time member is named ...1HP. There are no Max or Min home columns.
            case BaserunningReportColumn.AverageHome:
                return BaseRunningStatistic.AverageElapsedTime1HP;
            case BaserunningReportColumn.MaxFirstBase:
                return BaseRunningStatistic.MaxElapsedTime1B;
            case BaserunningReportColumn.MaxSecondBase:
                return BaseRunningStatistic.MaxElapsedTime2B;
            case BaserunningReportColumn.MaxThirdBase:
                return BaseRunningStatistic.MaxElapsedTime3B;
            case BaserunningReportColumn.MinFirstBase:
                return BaseRunningStatistic.MinElapsedTime1B;
            case BaserunningReportColumn.MinSecondBase:
                return BaseRunningStatistic.MinElapsedTime2B;
            case BaserunningReportColumn.MinThirdBase:
                return BaseRunningStatistic.MinElapsedTime3B;
            case BaserunningReportColumn.FirstBaseFromGround1B:
                return BaseRunningStatistic.FirstBaseFromGround1B;
            case BaserunningReportColumn.FirstBaseFromGround2B:
                return BaseRunningStatistic.FirstBaseFromGround2B;
            case BaserunningReportColumn.FirstBaseFromGround3B:
                return BaseRunningStatistic.FirstBaseFromGround3B;
            case BaserunningReportColumn.FirstBaseFromGround4B:
                return BaseRunningStatistic.FirstBaseFromGround4B;
            case BaserunningReportColumn.FirstBaseFromGround5B:
                return BaseRunningStatistic.FirstBaseFromGround5B;
            case BaserunningReportColumn.SecondToThirdBase1B:
                return BaseRunningStatistic.SecondToThirdBase1B;
            case BaserunningReportColumn.SecondToThirdBase2B:
                return BaseRunningStatistic.SecondToThirdBase2B;
            case BaserunningReportColumn.SecondToThirdBase3B:
                return BaseRunningStatistic.SecondToThirdBase3B;
            case BaserunningReportColumn.SecondToThirdBase4B:
                return BaseRunningStatistic.SecondToThirdBase4B;
            case BaserunningReportColumn.SecondToThirdBase5B:
                return BaseRunningStatistic.SecondToThirdBase5B;
            case BaserunningReportColumn.FirstToThird1B:
                return BaseRunningStatistic.FirstToThird1B;
            case BaserunningReportColumn.FirstToThird2B:
                return BaseRunningStatistic.FirstToThird2B;
            case BaserunningReportColumn.FirstToThird3B:
                return BaseRunningStatistic.FirstToThird3B;
            case BaserunningReportColumn.FirstToThird4B:
                return BaseRunningStatistic.FirstToThird4B;
            case BaserunningReportColumn.FirstToThird5B:
                return BaseRunningStatistic.FirstToThird5B;
            case BaserunningReportColumn.FirstToHome1B:
                return BaseRunningStatistic.FirstToHome1B;
            case BaserunningReportColumn.FirstToHome2B:
                return BaseRunningStatistic.FirstToHome2B;
            case BaserunningReportColumn.FirstToHome3B:
                return BaseRunningStatistic.FirstToHome3B;
            case BaserunningReportColumn.FirstToHome4B:
                return BaseRunningStatistic.FirstToHome4B;
            case BaserunningReportColumn.FirstToHome5B:
                return BaseRunningStatistic.FirstToHome5B;
            case BaserunningReportColumn.SecondToHome1B:
                return BaseRunningStatistic.SecondToHome1B;
            case BaserunningReportColumn.SecondToHome2B:
                return BaseRunningStatistic.SecondToHome2B;
            case BaserunningReportColumn.SecondToHome3B:
                return BaseRunningStatistic.SecondToHome3B;
            case BaserunningReportColumn.SecondToHome4B:
                return BaseRunningStatistic.SecondToHome4B;
            case BaserunningReportColumn.SecondToHome5B:
                return BaseRunningStatistic.SecondToHome5B;
            case BaserunningReportColumn.StealsToThird1B:
                return BaseRunningStatistic.StealsToThirdBase1B;
            case BaserunningReportColumn.StealsToThird2B:
                return BaseRunningStatistic.StealsToThirdBase2B;
            case BaserunningReportColumn.StealsToThird3B:
                return BaseRunningStatistic.StealsToThirdBase3B;
            case BaserunningReportColumn.StealsToThird4B:
                return BaseRunningStatistic.StealsToThirdBase4B;
            case BaserunningReportColumn.StealsToThird5B:
                return BaseRunningStatistic.StealsToThirdBase5B;
            case BaserunningReportColumn.TaggedOutAt1B1:
                return BaseRunningStatistic.TaggedOutAt1B1;
            case BaserunningReportColumn.TaggedOutAt1B2:
                return BaseRunningStatistic.TaggedOutAt1B2;
            case BaserunningReportColumn.TaggedOutAt1B3:
                return BaseRunningStatistic.TaggedOutAt1B3;
            case BaserunningReportColumn.TaggedOutAt1B4:
                return BaseRunningStatistic.TaggedOutAt1B4;
            case BaserunningReportColumn.TaggedOutAt1B5:
                return BaseRunningStatistic.TaggedOutAt1B5;
            case BaserunningReportColumn.TaggedOutAt2B1:
                return BaseRunningStatistic.TaggedOutAt2B1;
            case BaserunningReportColumn.TaggedOutAt2B2:
                return BaseRunningStatistic.TaggedOutAt2B2;
            case BaserunningReportColumn.TaggedOutAt2B3:
                return BaseRunningStatistic.TaggedOutAt2B3;
            case BaserunningReportColumn.TaggedOutAt2B4:
                return BaseRunningStatistic.TaggedOutAt2B4;
            case BaserunningReportColumn.TaggedOutAt2B5:
                return BaseRunningStatistic.TaggedOutAt2B5;
            case BaserunningReportColumn.TaggedOutAt3B1:
                return BaseRunningStatistic.TaggedOutAt3B1;
            case BaserunningReportColumn.TaggedOutAt3B2:
                return BaseRunningStatistic.TaggedOutAt3B2;
            case BaserunningReportColumn.TaggedOutAt3B3:
                return BaseRunningStatistic.TaggedOutAt3B3;
            case BaserunningReportColumn.TaggedOutAt3B4:
                return BaseRunningStatistic.TaggedOutAt3B4;
            case BaserunningReportColumn.TaggedOutAt3B5:
                return BaseRunningStatistic.TaggedOutAt3B5;
            default:
                throw new NotSupportedException(
                    $"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Maps a bunt-attempt column to a bunt statistic. The unprefixed columns map to plain members.
    /// The My columns map mostly to DropSecondCaughtMy members, with the last three My percentages
    /// going to MyCaught members instead. The Opp columns map to Opponent members.
    /// </summary>
    public static BuntsReportStatistic ToBuntsAttemptsReportStatistic(this BuntAttemptsReportColumn value) {
        switch (value) {
            case BuntAttemptsReportColumn.Attempts:
                return BuntsReportStatistic.Attempt;
            case BuntAttemptsReportColumn.ClassifiedMetalBarrel:
                return BuntsReportStatistic.ClassifiedMetalBarrel;
            case BuntAttemptsReportColumn.SuccessMetalBarrel:
                return BuntsReportStatistic.SuccessMetalBarrel;
            case BuntAttemptsReportColumn.ClassifiedMetalBarrelPercentage:
                return BuntsReportStatistic.ClassifiedMetalBarrelPercent;
            case BuntAttemptsReportColumn.SuccessMetalBarrelPercentage:
                return BuntsReportStatistic.SuccessMetalBarrelPercent;
            case BuntAttemptsReportColumn.MetalBarrelBallResult:
                return BuntsReportStatistic.MetalBarrelBallResult;
            case BuntAttemptsReportColumn.CatchRate:
                return BuntsReportStatistic.CatchRate;
            case BuntAttemptsReportColumn.ApprovedRate:
                return BuntsReportStatistic.ApprovedRate;
            case BuntAttemptsReportColumn.ResultingErrors:
                return BuntsReportStatistic.ResultingError;
            case BuntAttemptsReportColumn.DropSecondCaught:
                return BuntsReportStatistic.DropSecondCaught;
            case BuntAttemptsReportColumn.DropThirdHit:
                return BuntsReportStatistic.DropThirdHit;
            // MyMetalBarrel maps to DropSecondCaughtMyMetalBarrel, and MyClassifiedMetalBarrel
            // maps to DropSecondMyClassifiedMetalBarrel, which has no "Caught" in its name.
            case BuntAttemptsReportColumn.MyMetalBarrel:
                return BuntsReportStatistic.DropSecondCaughtMyMetalBarrel;
            case BuntAttemptsReportColumn.MyClassifiedMetalBarrel:
                return BuntsReportStatistic.DropSecondMyClassifiedMetalBarrel;
            case BuntAttemptsReportColumn.MyCatchRate:
                return BuntsReportStatistic.DropSecondCaughtMyCatchRate;
            case BuntAttemptsReportColumn.MyApprovedRate:
                return BuntsReportStatistic.DropSecondCaughtMyApprovedRate;
            case BuntAttemptsReportColumn.MyResultingErrors:
                return BuntsReportStatistic.DropSecondCaughtMyResultingErros;
            case BuntAttemptsReportColumn.MyDropThirdHit:
                return BuntsReportStatistic.DropSecondCaughtMyDropThirdHit;
            case BuntAttemptsReportColumn.MySuccessMetalBarrel:
                return BuntsReportStatistic.DropSecondCaughtMySuccessMetalBarrel;
            case BuntAttemptsReportColumn.MyClassifiedMetalBarrelPerc:
                return BuntsReportStatistic.DropSecondCaughtMyClassifiedMetalBarrelPercent;
            case BuntAttemptsReportColumn.MyMetalBarrelPerc:
                return BuntsReportStatistic.DropSecondCaughtMyMetalBarrelPercent;
            case BuntAttemptsReportColumn.MyCatchRatePerc:
                return BuntsReportStatistic.DropSecondCaughtMyCatchRatePercentage;
            case BuntAttemptsReportColumn.MyApprovedRatePerc:
                return BuntsReportStatistic.DropSecondCaughtMyApprovedRatePercentage;
            case BuntAttemptsReportColumn.MyResultingErrorsPerc:
                return BuntsReportStatistic.MyCaughtResultingErrorsPercent;
            case BuntAttemptsReportColumn.MyDropThirdHitPerc:
                return BuntsReportStatistic.MyCaughtDropThirdHitPercent;
            case BuntAttemptsReportColumn.MySucessMetalBarrelPerc:
                return BuntsReportStatistic.MyCaughtSucessMetalBarrelPercent;
            case BuntAttemptsReportColumn.OppMetalBarrel:
                return BuntsReportStatistic.OpponentMetalBarrel;
            case BuntAttemptsReportColumn.OppClassifiedMetalBarrel:
                return BuntsReportStatistic.OpponentClassifiedMetalBarrel;
            case BuntAttemptsReportColumn.OppCatchRate:
                return BuntsReportStatistic.OpponentCatchRate;
            case BuntAttemptsReportColumn.OppApprovedRate:
                return BuntsReportStatistic.OpponentApprovedRate;
            case BuntAttemptsReportColumn.OppResultingErrors:
                return BuntsReportStatistic.OpponentResultingErrors;
            case BuntAttemptsReportColumn.OppDropThirdHit:
                return BuntsReportStatistic.OpponentDropThirdHit;
            case BuntAttemptsReportColumn.OppSuccessMetalBarrel:
                return BuntsReportStatistic.OpponentSuccessMetalBarrel;
            case BuntAttemptsReportColumn.OppClassifiedMetalBarrelPerc:
                return BuntsReportStatistic.OpponentClassifiedMetalBarrelPercent;
            case BuntAttemptsReportColumn.OppMetalBarrelPerc:
                return BuntsReportStatistic.OpponentMetalBarrelPercent;
            case BuntAttemptsReportColumn.OppCatchRatePerc:
                return BuntsReportStatistic.OpponentCatchRatePercent;
            case BuntAttemptsReportColumn.OppApprovedRatePerc:
                return BuntsReportStatistic.OpponentApprovedRatePercent;
            case BuntAttemptsReportColumn.OppResultingErrorsPerc:
                return BuntsReportStatistic.OpponentResultingErrorsPercent;
            case BuntAttemptsReportColumn.OppDropThirdHitPerc:
                return BuntsReportStatistic.OpponentDropThirdHitPercent;
            case BuntAttemptsReportColumn.OppSuccessMetalBarrelPerc:
                return BuntsReportStatistic.OpponentSuccessMetalBarrelPercent;
            case BuntAttemptsReportColumn.DropSecondCaughtPerc:
                return BuntsReportStatistic.DropSecondCaughtPercent;
            case BuntAttemptsReportColumn.DropThirdHitPerc:
                return BuntsReportStatistic.DropThirdHitPercent;
            case BuntAttemptsReportColumn.CatchRatePerc:
                return BuntsReportStatistic.CatchRatePercent;
            case BuntAttemptsReportColumn.ApprovedRatePerc:
                return BuntsReportStatistic.ApprovedRatePercent;
            case BuntAttemptsReportColumn.ResultingErrorsPerc:
                return BuntsReportStatistic.ResultingErrorPercent;
            case BuntAttemptsReportColumn.MetalBarrelBallResultPerc:
                return BuntsReportStatistic.MetalBarrelBallResultPercent;
            default:
                throw new NotSupportedException(
                    $"{value.GetType().Name} '{value}' is not supported.");
        }
    }

    /// <summary>
    /// Converts an at-bat event type to the API event type. Unlike the methods above, an unlisted
    /// value throws ArgumentOutOfRangeException carrying the parameter name and the value.
    /// </summary>
    public static EventType ToEventType(this AtBatEventType value) {
        EventType result;
        switch (value) {
            case AtBatEventType.BallEvent:
                result = EventType.Ball;
                break;
            case AtBatEventType.HitByPitch:
                result = EventType.HitByPitch;
                break;
            case AtBatEventType.Single:
                result = EventType.Single;
                break;
            case AtBatEventType.Walk:
                result = EventType.Walk;
                break;
            case AtBatEventType.MovementEvent:
                result = EventType.MovementEvent;
                break;
            case AtBatEventType.Double:
                result = EventType.Double;
                break;
            case AtBatEventType.Flyout:
                result = EventType.Flyout;
                break;
            case AtBatEventType.GroundOut:
                result = EventType.GroundOut;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(value),value,null);
        }
        return result;

    }
}
