/*
 * Extension methods over a baseball game-logging model. Most of them are pure lookups on enums:
 * they sort at-bat results, base-running types, hit trajectories and event types into categories,
 * and convert between related enums. The Set* methods write advanced pitcher and batter tags onto
 * an at-bat event by handing a getter/setter pair to an attribute scope. That scope is first
 * narrowed to the defending team, the pitcher or the batter. Lineup helpers walk the batting order
 * forward or backward and wrap around at the ends. The remaining helpers handle count arithmetic,
 * putout and error flags, video asset filtering, source-type mapping and export file names built
 * from shared private helpers.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games.Video;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.Games;

public static class ModelExtensions
{
    /// <summary>
    /// The null-conditional chain yields null when the event has no AdvancedTags or no Pitcher
    /// tags, as well as when the delivery itself is unset.
    /// </summary>
    public static PitchDelivery? GetPitchDelivery(this IAtBatEvent atBatEvent)
        => atBatEvent.AdvancedTags?.Pitcher?.PitchDelivery;

    /// <summary>
    /// The scope is narrowed to the defending team of the event's inning half, not to the pitcher
    /// as in the other pitcher-tag setters. This is the only setter that lets the caller pass
    /// applyAfter through; every other setter here passes false.
    /// </summary>
    public static void SetPitchDelivery(this IReadOnlyPitcherAdvancedTags holder, PitchDelivery? value,
        IAttributeScope? scope = null, bool applyAfter = false)
    {
        ModelContract.RequiresArgumentNotNull(holder);
        ModelContract.RequiresArgumentNotNull(scope);

        // The defending team comes from holder.Event.AtBat.InningHalf, so the event must already
        // belong to an at-bat with an inning half. The getter and setter lambdas give
        // SetAttributeValue read and write access to the same tag on each event it decides to
        // touch.
        AttributeScopes.ForDefenceTeam(scope, holder.Event.AtBat.InningHalf.DefenseTeam)
            .SetAttributeValue<IAtBatEvent, PitchDelivery?>(holder.Event, value,
                p => p.AdvancedTags.Pitcher.PitchDelivery,
                (p, v) => p.AdvancedTags.Pitcher.PitchDelivery = v,
                applyAfter);
    }

    /// <summary>
    /// Scoped to the pitcher's game player taken from the event's pitcher shift. SetMoundPosition
    /// and SetPitcherLegKick below follow the same pattern for their tags.
    /// </summary>
    public static void SetArmReleaseAngle(this IReadOnlyPitcherAdvancedTags holder, ArmReleaseAngle value,
        IAttributeScope? scope = null)
    {
        ModelContract.RequiresArgumentNotNull(holder);
        ModelContract.RequiresArgumentNotNull(scope);

        AttributeScopes.ForPitcher(scope, holder.Event.PitcherShift.GamePlayer)
            .SetAttributeValue<IAtBatEvent, ArmReleaseAngle>(holder.Event, value,
                p => p.AdvancedTags.Pitcher.ArmReleaseAngle,
                (p, v) => p.AdvancedTags.Pitcher.ArmReleaseAngle = v,
                false);
    }

    public static void SetMoundPosition(this IReadOnlyPitcherAdvancedTags holder, MoundPosition value,
        IAttributeScope? scope = null)
    {
        ModelContract.RequiresArgumentNotNull(holder);
        ModelContract.RequiresArgumentNotNull(scope);

        AttributeScopes.ForPitcher(scope, holder.Event.PitcherShift.GamePlayer)
            .SetAttributeValue<IAtBatEvent, MoundPosition>(holder.Event, value,
                p => p.AdvancedTags.Pitcher.MoundPosition,
                (p, v) => p.AdvancedTags.Pitcher.MoundPosition = v,
                false);
    }

    public static void SetPitcherLegKick(this IReadOnlyPitcherAdvancedTags holder, PitcherLegKick value,
        IAttributeScope? scope = null)
    {
        ModelContract.RequiresArgumentNotNull(holder);
        ModelContract.RequiresArgumentNotNull(scope);

        AttributeScopes.ForPitcher(scope, holder.Event.PitcherShift.GamePlayer)
            .SetAttributeValue<IAtBatEvent, PitcherLegKick>(holder.Event, value,
                p => p.AdvancedTags.Pitcher.PitcherLegKick,
                (p, v) => p.AdvancedTags.Pitcher.PitcherLegKick = v,
                false);
    }

    /// <summary>
    /// Batter tags are scoped to the game player of the event's batter shift, with one exception
    /// described below.
    /// </summary>
    public static void SetBatterHandsPosition(this IReadOnlyBatterAdvancedTags holder, BatterHandsPosition value,
        IAttributeScope? scope = null)
    {
        ModelContract.RequiresArgumentNotNull(holder);
        ModelContract.RequiresArgumentNotNull(scope);

        // A ShowingBunt value replaces whatever scope the caller passed with
        // AttributeScopes.EventOnly before the batter narrowing is applied. Every other hands
        // position keeps the caller's scope.
        if (value == BatterHandsPosition.ShowingBunt)
        {
            scope = AttributeScopes.EventOnly;
        }

        AttributeScopes.ForBatter(scope, holder.Event.BatterShift.GamePlayer)
            .SetAttributeValue<IAtBatEvent, BatterHandsPosition>(holder.Event, value,
                p => p.AdvancedTags.Batter.BatterHandsPosition,
                (p, v) => p.AdvancedTags.Batter.BatterHandsPosition = v,
                false);
    }

    /// <summary>
    /// Same batter-scoped write as SetBatterHandsPosition, without the ShowingBunt override.
    /// </summary>
    public static void SetBatterLegKick(this IReadOnlyBatterAdvancedTags holder, BatterLegKick value,
        IAttributeScope? scope = null)
    {
        ModelContract.RequiresArgumentNotNull(holder);
        ModelContract.RequiresArgumentNotNull(scope);

        AttributeScopes.ForBatter(scope, holder.Event.BatterShift.GamePlayer)
            .SetAttributeValue<IAtBatEvent, BatterLegKick>(holder.Event, value,
                p => p.AdvancedTags.Batter.BatterLegKick,
                (p, v) => p.AdvancedTags.Batter.BatterLegKick = v,
                false);
    }

    /// <summary>
    /// Stride is nullable, so null can be written through the same scoped path as true or false.
    /// </summary>
    public static void SetStride(this IReadOnlyBatterAdvancedTags holder, bool? value,
        IAttributeScope? scope = null)
    {
        ModelContract.RequiresArgumentNotNull(holder);
        ModelContract.RequiresArgumentNotNull(scope);

        AttributeScopes.ForBatter(scope, holder.Event.BatterShift.GamePlayer)
            .SetAttributeValue<IAtBatEvent, bool?>(holder.Event, value,
                p => p.AdvancedTags.Batter.Stride,
                (p, v) => p.AdvancedTags.Batter.Stride = v,
                false);
    }

    /// <summary>
    /// Assigns each of the four pitcher tags from source to target. A tag added to the pitcher
    /// interfaces is not carried over unless it is added here too.
    /// </summary>
    private static void CopyFrom(this IPitcherAdvancedTags target, IReadOnlyPitcherAdvancedTags source)
    {
        target.ArmReleaseAngle = source.ArmReleaseAngle;
        target.MoundPosition = source.MoundPosition;
        target.PitcherLegKick = source.PitcherLegKick;
        target.PitchDelivery = source.PitchDelivery;
    }

    /// <summary>
    /// Assigns the three batter tags from source to target.
    /// </summary>
    private static void CopyFrom(this IBatterAdvancedTags target, IReadOnlyBatterAdvancedTags source)
    {
        target.BatterHandsPosition = source.BatterHandsPosition;
        target.BatterLegKick = source.BatterLegKick;
        target.Stride = source.Stride;
    }

    /// <summary>
    /// Assigns the Blocks and Throws values from source to target by plain assignment.
    /// </summary>
    private static void CopyFrom(this ICatcherAdvancedTags target, IReadOnlyCatcherAdvancedTags source)
    {
        target.Blocks = source.Blocks;
        target.Throws = source.Throws;
    }

    /// <summary>
    /// Copies pitcher, batter and catcher tags through the three private overloads above, in that
    /// order. Both target and source must expose non-null Pitcher, Batter and Catcher objects.
    /// </summary>
    public static void CopyFrom(this IAdvancedTags target, IAdvancedTags source)
    {
        target.Pitcher.CopyFrom(source.Pitcher);
        target.Batter.CopyFrom(source.Batter);
        target.Catcher.CopyFrom(source.Catcher);
    }

    /// <summary>
    /// Unlike the tag setters, this does no null checks. The scope is narrowed first to the pitcher
    /// and then to the batter, and either game player may be null when the event has no shift on
    /// that side.
    /// </summary>
    public static void SetPitchHand(this IAtBatEvent holder, Hand value, IAttributeScope? scope = null)
    {
        AttributeScopes.ForBatter(AttributeScopes.ForPitcher(scope, holder.PitcherShift?.GamePlayer),
                holder.BatterShift?.GamePlayer)
            .SetAttributeValue<IAtBatEvent, Hand>(holder, value,
                p => p.PitchHand,
                (p, v) => p.PitchHand = v,
                false);
    }

    /// <summary>
    /// Same pitcher-then-batter scope chain as SetPitchHand, writing BatHand instead.
    /// </summary>
    public static void SetBatHand(this IAtBatEvent holder, Hand value, IAttributeScope? scope = null)
    {
        AttributeScopes.ForBatter(AttributeScopes.ForPitcher(scope, holder.PitcherShift?.GamePlayer),
                holder.BatterShift?.GamePlayer)
            .SetAttributeValue<IAtBatEvent, Hand>(holder, value,
                p => p.BatHand,
                (p, v) => p.BatHand = v,
                false);
    }

    /// <summary>
    /// The six hit results. Field errors and fielder's choices are not counted as hits.
    /// </summary>
    public static bool IsHit(this AtBatResult value)
        => value is AtBatResult.Double
            or AtBatResult.GroundRuleDouble
            or AtBatResult.HomeRun
            or AtBatResult.Single
            or AtBatResult.Triple
            or AtBatResult.HomeRunInsideThePark;

    /// <summary>
    /// None and Unknown are rejected first. Every other result counts as in play unless it is in
    /// the IsNonBallInPlay list. Groundout gives true, Walk gives false, and FanInterference gives
    /// true because it is in neither list.
    /// </summary>
    public static bool IsBallInPlay(this AtBatResult value)
    {
        if (value is AtBatResult.None or AtBatResult.Unknown)
        {
            return false;
        }

        return !value.IsNonBallInPlay();
    }

    /// <summary>
    /// Results where the batter's outcome is settled without the ball being put in play. This
    /// includes the two strikeout-safe results and BatterOutOfBox.
    /// </summary>
    public static bool IsNonBallInPlay(this AtBatResult value)
        => value is AtBatResult.BatterInterference
            or AtBatResult.CatcherInterference
            or AtBatResult.HitByPitch
            or AtBatResult.IntentionalWalk
            or AtBatResult.Strikeout
            or AtBatResult.Walk
            or AtBatResult.BatterOutOfBox
            or AtBatResult.StrikeoutSafePassedBall
            or AtBatResult.StrikeoutSafeWildPitch;

    /// <summary>
    /// Includes the two strikeout-safe results, where the batter still reaches base, so a result
    /// can be both a strikeout and an advance.
    /// </summary>
    public static bool IsStrikeout(this AtBatResult value)
        => value is AtBatResult.Strikeout
            or AtBatResult.StrikeoutDoublePlay
            or AtBatResult.StrikeoutSafePassedBall
            or AtBatResult.StrikeoutSafeWildPitch;

    public static bool IsHomeRun(this AtBatResult value)
        => value is AtBatResult.HomeRun or AtBatResult.HomeRunInsideThePark;

    public static bool IsDouble(this AtBatResult value)
        => value is AtBatResult.Double or AtBatResult.GroundRuleDouble;

    public static bool IsSacrificeFly(this AtBatResult value)
        => value is AtBatResult.SacrificeFly or AtBatResult.SacrificeFlyDoublePlay;

    public static bool IsSacrificeHit(this AtBatResult value)
        => value is AtBatResult.SacrificeBunt or AtBatResult.SacrificeBuntDoublePlay;

    /// <summary>
    /// Results that put the batter on base safely. This covers hits, walks, hit by pitch, catcher
    /// interference, errors, safe fielder's choices and strikeout-safe plays.
    /// </summary>
    public static bool IsAdvance(this AtBatResult value)
        => value is AtBatResult.CatcherInterference
            or AtBatResult.Double
            or AtBatResult.FieldError
            or AtBatResult.GroundRuleDouble
            or AtBatResult.HitByPitch
            or AtBatResult.HomeRun
            or AtBatResult.IntentionalWalk
            or AtBatResult.Single
            or AtBatResult.Triple
            or AtBatResult.Walk
            or AtBatResult.FieldersChoiceSafe
            or AtBatResult.HomeRunInsideThePark
            or AtBatResult.OtherSafe
            or AtBatResult.StrikeoutSafePassedBall
            or AtBatResult.StrikeoutSafeWildPitch;

    /// <summary>
    /// BatterOutOfBox is listed here and in IsNonBallInPlay. Sacrifices count as outs, while the
    /// strikeout-safe results do not.
    /// </summary>
    public static bool IsOut(this AtBatResult value)
        => value is AtBatResult.BatterInterference
            or AtBatResult.BuntGroundedIntoDoublePlay
            or AtBatResult.BuntGroundout
            or AtBatResult.BuntLineout
            or AtBatResult.BuntPopout
            or AtBatResult.BuntPopupIntoDoublePlay
            or AtBatResult.DoublePlay
            or AtBatResult.FieldersChoiceOut
            or AtBatResult.FlyBallIntoDoublePlay
            or AtBatResult.Flyout
            or AtBatResult.Forceout
            or AtBatResult.GroundedIntoDoublePlay
            or AtBatResult.GroundedIntoTriplePlay
            or AtBatResult.Groundout
            or AtBatResult.LinedIntoDoublePlay
            or AtBatResult.LinedIntoTriplePlay
            or AtBatResult.Lineout
            or AtBatResult.Popout
            or AtBatResult.PoppedIntoDoublePlay
            or AtBatResult.RunnerOut
            or AtBatResult.SacrificeBunt
            or AtBatResult.SacrificeBuntDoublePlay
            or AtBatResult.SacrificeFly
            or AtBatResult.SacrificeFlyDoublePlay
            or AtBatResult.Strikeout
            or AtBatResult.StrikeoutDoublePlay
            or AtBatResult.TriplePlay
            or AtBatResult.BuntLinedIntoDoublePlay
            or AtBatResult.InfieldFlyRule
            or AtBatResult.OtherOut
            or AtBatResult.BatterOutOfBox;

    /// <summary>
    /// Ground-ball outs. Fielder's choice outs and sacrifice bunts, including the bunt double play,
    /// are counted here.
    /// </summary>
    public static bool IsGroundout(this AtBatResult value)
        => value is AtBatResult.BuntGroundedIntoDoublePlay
            or AtBatResult.BuntGroundout
            or AtBatResult.FieldersChoiceOut
            or AtBatResult.GroundedIntoDoublePlay
            or AtBatResult.GroundedIntoTriplePlay
            or AtBatResult.Groundout
            or AtBatResult.SacrificeBunt
            or AtBatResult.SacrificeBuntDoublePlay;

    /// <summary>
    /// Outs on balls in the air. Lineouts, popouts, sacrifice flies and InfieldFlyRule all count,
    /// along with the bunt lineout and popout variants.
    /// </summary>
    public static bool IsFlyout(this AtBatResult value)
        => value is AtBatResult.BuntLineout
            or AtBatResult.BuntPopout
            or AtBatResult.BuntPopupIntoDoublePlay
            or AtBatResult.FlyBallIntoDoublePlay
            or AtBatResult.Flyout
            or AtBatResult.LinedIntoDoublePlay
            or AtBatResult.LinedIntoTriplePlay
            or AtBatResult.Lineout
            or AtBatResult.Popout
            or AtBatResult.PoppedIntoDoublePlay
            or AtBatResult.SacrificeFly
            or AtBatResult.SacrificeFlyDoublePlay
            or AtBatResult.BuntLinedIntoDoublePlay
            or AtBatResult.InfieldFlyRule;

    /// <summary>
    /// Walks, intentional walks, hit by pitch, catcher interference and all four sacrifice results
    /// are left out. So are the two strikeout-safe results. Errors, fielder's choices and
    /// FanInterference do count as at-bats.
    /// </summary>
    public static bool ShouldIncrementAtBatsCount(this AtBatResult value)
        => value is AtBatResult.BatterInterference
            or AtBatResult.BuntGroundedIntoDoublePlay
            or AtBatResult.BuntGroundout
            or AtBatResult.BuntLineout
            or AtBatResult.BuntPopout
            or AtBatResult.BuntPopupIntoDoublePlay
            or AtBatResult.Double
            or AtBatResult.DoublePlay
            or AtBatResult.FanInterference
            or AtBatResult.FieldersChoiceOut
            or AtBatResult.FieldError
            or AtBatResult.FlyBallIntoDoublePlay
            or AtBatResult.Flyout
            or AtBatResult.Forceout
            or AtBatResult.GroundedIntoDoublePlay
            or AtBatResult.GroundedIntoTriplePlay
            or AtBatResult.Groundout
            or AtBatResult.GroundRuleDouble
            or AtBatResult.HomeRun
            or AtBatResult.LinedIntoDoublePlay
            or AtBatResult.LinedIntoTriplePlay
            or AtBatResult.Lineout
            or AtBatResult.Popout
            or AtBatResult.PoppedIntoDoublePlay
            or AtBatResult.RunnerOut
            or AtBatResult.Single
            or AtBatResult.Strikeout
            or AtBatResult.StrikeoutDoublePlay
            or AtBatResult.Triple
            or AtBatResult.TriplePlay
            or AtBatResult.BuntLinedIntoDoublePlay
            or AtBatResult.InfieldFlyRule
            or AtBatResult.FieldersChoiceSafe
            or AtBatResult.HomeRunInsideThePark
            or AtBatResult.BatterOutOfBox;

    /// <summary>
    /// Errors and most double plays are absent, so they never give an RBI here. Fielder's choice
    /// outs, RunnerOut and the non-double-play sacrifices are included.
    /// </summary>
    public static bool ShouldAddRbi(this AtBatResult value)
        => value is AtBatResult.CatcherInterference
            or AtBatResult.Double
            or AtBatResult.FieldersChoiceOut
            or AtBatResult.GroundRuleDouble
            or AtBatResult.HitByPitch
            or AtBatResult.HomeRun
            or AtBatResult.IntentionalWalk
            or AtBatResult.RunnerOut
            or AtBatResult.SacrificeBunt
            or AtBatResult.SacrificeFly
            or AtBatResult.Single
            or AtBatResult.Triple
            or AtBatResult.Walk
            or AtBatResult.FieldersChoiceSafe
            or AtBatResult.HomeRunInsideThePark;

    /// <summary>
    /// Any result that records two outs on the play, including sacrifice and strikeout double
    /// plays. Triple plays are checked separately by IsTriplePlay.
    /// </summary>
    public static bool IsDoublePlay(this AtBatResult value)
        => value is AtBatResult.BuntGroundedIntoDoublePlay
            or AtBatResult.BuntPopupIntoDoublePlay
            or AtBatResult.DoublePlay
            or AtBatResult.FlyBallIntoDoublePlay
            or AtBatResult.GroundedIntoDoublePlay
            or AtBatResult.LinedIntoDoublePlay
            or AtBatResult.PoppedIntoDoublePlay
            or AtBatResult.SacrificeBuntDoublePlay
            or AtBatResult.SacrificeFlyDoublePlay
            or AtBatResult.StrikeoutDoublePlay
            or AtBatResult.BuntLinedIntoDoublePlay;

    /// <summary>
    /// The ground-ball subset of IsDoublePlay, including the sacrifice bunt double play.
    /// </summary>
    public static bool IsGroundedIntoDoublePlay(this AtBatResult value)
        => value is AtBatResult.BuntGroundedIntoDoublePlay
            or AtBatResult.GroundedIntoDoublePlay
            or AtBatResult.SacrificeBuntDoublePlay;

    public static bool IsTriplePlay(this AtBatResult value)
        => value is AtBatResult.GroundedIntoTriplePlay
            or AtBatResult.LinedIntoTriplePlay
            or AtBatResult.TriplePlay;

    /// <summary>
    /// Maps a result to the running type used to move the batter. Results with their own running
    /// type map to it directly. Any other advancing result becomes SystemSafe, and the rest become
    /// None. Single maps to SystemSafe and Groundout maps to None.
    /// </summary>
    public static BaseRunningType GetAdvanceRunningType(this AtBatResult value)
    {
        switch (value)
        {
            case AtBatResult.Walk:
                return BaseRunningType.Walk;

            case AtBatResult.IntentionalWalk:
                return BaseRunningType.IntentionalWalk;

            case AtBatResult.HitByPitch:
                return BaseRunningType.HitByPitch;

            case AtBatResult.CatcherInterference:
                return BaseRunningType.CatcherInterference;

            case AtBatResult.StrikeoutSafeWildPitch:
                return BaseRunningType.WildPitch;

            case AtBatResult.StrikeoutSafePassedBall:
                return BaseRunningType.PassedBall;

            default:
                return value.IsAdvance() ? BaseRunningType.SystemSafe : BaseRunningType.None;
        }
    }

    /// <summary>
    /// Results that are both advances and not in play put the batter on first. These are the walks,
    /// hit by pitch, catcher interference and the strikeout-safe results. Hits map by bases. A home
    /// run maps to 0, the same home encoding that CalculateNumOfBasesAdvanced uses. FieldError,
    /// fielder's choices and outs map to null.
    /// </summary>
    public static int? GetBatterEndBase(this AtBatResult value)
    {
        if (value.IsAdvance() && value.IsNonBallInPlay())
        {
            return 1;
        }

        return value switch
        {
            AtBatResult.Single                                        => 1,
            AtBatResult.Double or AtBatResult.GroundRuleDouble        => 2,
            AtBatResult.Triple                                        => 3,
            AtBatResult.HomeRun or AtBatResult.HomeRunInsideThePark   => 0,
            _                                                         => null
        };
    }

    public static bool IsWalk(this AtBatResult value)
        => value is AtBatResult.IntentionalWalk or AtBatResult.Walk;

    public static bool IsHitByPitch(this AtBatResult value)
        => value == AtBatResult.HitByPitch;

    /// <summary>
    /// Only the passed-ball and wild-pitch values mark a strikeout where the batter reached.
    /// </summary>
    public static bool IsStrikeoutSafe(this AtBatResult2 value)
        => value is AtBatResult2.PassedBall or AtBatResult2.WildPitch;

    /// <summary>
    /// Pairs with MapToAtBatResult2. BaseRunningType.WildPitch maps to AtBatResult2.WildPitch and
    /// then to AtBatResult.StrikeoutSafeWildPitch. Any other value maps to AtBatResult.None.
    /// </summary>
    public static AtBatResult GetStrikeoutSafeType(this AtBatResult2 value) => value switch
    {
        AtBatResult2.PassedBall => AtBatResult.StrikeoutSafePassedBall,
        AtBatResult2.WildPitch  => AtBatResult.StrikeoutSafeWildPitch,
        _                       => AtBatResult.None
    };

    /// <summary>
    /// None and Unknown both become plain Bunt. Values that are already bunts, or have no bunt
    /// form, come back unchanged.
    /// </summary>
    public static HitTrajectory ToBunt(this HitTrajectory value) => value switch
    {
        HitTrajectory.None or HitTrajectory.Unknown => HitTrajectory.Bunt,
        HitTrajectory.FlyBall                       => HitTrajectory.BuntFlyBall,
        HitTrajectory.GroundBall                    => HitTrajectory.BuntGroundBall,
        HitTrajectory.LineDrive                     => HitTrajectory.BuntLineDrive,
        HitTrajectory.Popup                         => HitTrajectory.BuntPopup,
        HitTrajectory.Flare                         => HitTrajectory.BuntFlare,
        _                                           => value
    };

    /// <summary>
    /// This is the inverse of ToBunt, with one asymmetry: Bunt maps to None. So
    /// Unknown.ToBunt().WithoutBunt() gives None, not Unknown.
    /// </summary>
    public static HitTrajectory WithoutBunt(this HitTrajectory value) => value switch
    {
        HitTrajectory.BuntFlyBall    => HitTrajectory.FlyBall,
        HitTrajectory.BuntGroundBall => HitTrajectory.GroundBall,
        HitTrajectory.BuntLineDrive  => HitTrajectory.LineDrive,
        HitTrajectory.BuntPopup      => HitTrajectory.Popup,
        HitTrajectory.Bunt           => HitTrajectory.None,
        HitTrajectory.BuntFlare      => HitTrajectory.Flare,
        _                            => value
    };

    /// <summary>
    /// True for Bunt and for each bunt variant produced by ToBunt.
    /// </summary>
    public static bool HasBunt(this HitTrajectory value)
        => value is HitTrajectory.Bunt
            or HitTrajectory.BuntFlyBall
            or HitTrajectory.BuntGroundBall
            or HitTrajectory.BuntLineDrive
            or HitTrajectory.BuntPopup
            or HitTrajectory.BuntFlare;

    public static bool IsSoftTrajectory(this HitTrajectory value)
        => value is HitTrajectory.BuntPopup
            or HitTrajectory.Popup
            or HitTrajectory.Flare
            or HitTrajectory.BuntFlare;

    /// <summary>
    /// Only the four non-bunt airborne trajectories count. Ground balls and every bunt variant
    /// return false.
    /// </summary>
    public static bool HasHangTime(this HitTrajectory value)
        => value is HitTrajectory.FlyBall
            or HitTrajectory.LineDrive
            or HitTrajectory.Popup
            or HitTrajectory.Flare;

    /// <summary>
    /// Returns a new ReadOnlyAtBatCount built from the given count instead of returning the same
    /// reference.
    /// </summary>
    public static IReadOnlyAtBatCount Clone(this IReadOnlyAtBatCount count)
    {
        ModelContract.RequiresArgumentNotNull(count);

        return new ReadOnlyAtBatCount(count);
    }

    /// <summary>
    /// Copies only balls and strikes. Both arguments must pass the not-null contract.
    /// </summary>
    public static void CopyFrom(this IAtBatCount target, IReadOnlyAtBatCount source)
    {
        ModelContract.RequiresArgumentNotNull(target);
        ModelContract.RequiresArgumentNotNull(source);

        target.Balls = source.Balls;
        target.Strikes = source.Strikes;
    }

    /// <summary>
    /// Returns a new count and leaves the input count unchanged. The checks run in order and only
    /// the first match applies, so the modifier is consulted only when the result is not a ball,
    /// strike or foul. Nothing caps the totals, so a 3-2 count plus a ball gives 4-2.
    /// </summary>
    public static IReadOnlyAtBatCount Increase(this IReadOnlyAtBatCount count, PitchResult result,
        PitchResultModifier modifier, bool bunt)
    {
        ModelContract.RequiresArgumentNotNull(count);

        var balls = count.Balls;
        var strikes = count.Strikes;

        if (PitchResultMapper.IsBall(result))
        {
            balls++;
        }
        else if (PitchResultMapper.IsStrike(result))
        {
            strikes++;
        }
        else if (PitchResultMapper.IsFoul(result))
        {
            // A foul adds a strike only below two strikes, or on a bunt. A 1-2 foul stays 1-2,
            // while a 1-2 foul bunt becomes 1-3.
            if (strikes < 2 || bunt)
            {
                strikes++;
            }
        }
        else if (PitchResultMapper.IsAutomaticModifier(modifier))
        {
            // AutomaticBall and IllegalPitch add a ball. Any other automatic modifier adds a
            // strike.
            if (modifier is PitchResultModifier.AutomaticBall or PitchResultModifier.IllegalPitch)
            {
                balls++;
            }
            else
            {
                strikes++;
            }
        }

        return new ReadOnlyAtBatCount(balls, strikes);
    }

    /// <summary>
    /// Running types where the runner reaches the next base safely. SystemSafe and all the
    /// stolen-base, pickoff-error, passed-ball and wild-pitch variants are included.
    /// </summary>
    public static bool IsAdvance(this BaseRunningType value)
        => value is BaseRunningType.Walk
            or BaseRunningType.IntentionalWalk
            or BaseRunningType.HitByPitch
            or BaseRunningType.CatcherInterference
            or BaseRunningType.SystemSafe
            or BaseRunningType.StretchSafe
            or BaseRunningType.AdvanceOnTheThrow
            or BaseRunningType.Error
            or BaseRunningType.Balk
            or BaseRunningType.StolenBase
            or BaseRunningType.StolenBaseError
            or BaseRunningType.PickOffStolenBase
            or BaseRunningType.PickOffError
            or BaseRunningType.DefensiveIndifference
            or BaseRunningType.PassedBall
            or BaseRunningType.WildPitch
            or BaseRunningType.OtherNonBipSafe
            or BaseRunningType.DefensiveInterference
            or BaseRunningType.Advance;

    /// <summary>
    /// Running types where the runner is retired. SystemOut is included alongside the specific
    /// kinds of outs.
    /// </summary>
    public static bool IsOut(this BaseRunningType value)
        => value is BaseRunningType.SystemOut
            or BaseRunningType.ForceOut
            or BaseRunningType.RunnerOut
            or BaseRunningType.RunnerInterference
            or BaseRunningType.StretchOut
            or BaseRunningType.SlideInterference
            or BaseRunningType.CaughtStealing
            or BaseRunningType.PickOff
            or BaseRunningType.PickedOffStealing
            or BaseRunningType.DoubledOff
            or BaseRunningType.OtherNonBipOut
            or BaseRunningType.RunnerLeftEarly;

    public static bool IsStolenBase(this BaseRunningType value)
        => value is BaseRunningType.StolenBase
            or BaseRunningType.StolenBaseError
            or BaseRunningType.PickOffStolenBase;

    public static bool IsError(this BaseRunningType value)
        => value is BaseRunningType.Error
            or BaseRunningType.StolenBaseError
            or BaseRunningType.PickOffError;

    public static bool IsPickOffEvent(this BaseRunningType value)
        => value is BaseRunningType.PickOffStolenBase
            or BaseRunningType.PickOffError
            or BaseRunningType.PickOff
            or BaseRunningType.PickedOffStealing;

    public static bool IsPickedOff(this BaseRunningType value)
        => value is BaseRunningType.PickOff or BaseRunningType.PickedOffStealing;

    /// <summary>
    /// This is not the complement of IsNonBallInPlay. Eight types appear in both lists, and only
    /// ForceOut and StretchSafe are exclusively in play. SystemSafe and SystemOut appear in
    /// neither.
    /// </summary>
    public static bool IsBallInPlay(this BaseRunningType value)
        => value is BaseRunningType.ForceOut
            or BaseRunningType.StretchSafe
            or BaseRunningType.AdvanceOnTheThrow
            or BaseRunningType.Error
            or BaseRunningType.Balk
            or BaseRunningType.RunnerOut
            or BaseRunningType.RunnerInterference
            or BaseRunningType.StretchOut
            or BaseRunningType.DoubledOff
            or BaseRunningType.DefensiveInterference;

    /// <summary>
    /// Shares eight members with IsBallInPlay, so a type can satisfy both checks. Stolen bases,
    /// pickoffs, passed balls and wild pitches appear only here.
    /// </summary>
    public static bool IsNonBallInPlay(this BaseRunningType value)
        => value is BaseRunningType.AdvanceOnTheThrow
            or BaseRunningType.Error
            or BaseRunningType.Balk
            or BaseRunningType.RunnerOut
            or BaseRunningType.RunnerInterference
            or BaseRunningType.StretchOut
            or BaseRunningType.StolenBase
            or BaseRunningType.StolenBaseError
            or BaseRunningType.PickOffStolenBase
            or BaseRunningType.PickOffError
            or BaseRunningType.DefensiveIndifference
            or BaseRunningType.PassedBall
            or BaseRunningType.WildPitch
            or BaseRunningType.OtherNonBipSafe
            or BaseRunningType.CaughtStealing
            or BaseRunningType.PickOff
            or BaseRunningType.PickedOffStealing
            or BaseRunningType.DoubledOff
            or BaseRunningType.OtherNonBipOut
            or BaseRunningType.DefensiveInterference
            or BaseRunningType.RunnerLeftEarly;

    /// <summary>
    /// Running types that need a fielder to be attached to the play.
    /// </summary>
    public static bool RequiresFielder(this BaseRunningType value)
        => value is BaseRunningType.Error
            or BaseRunningType.RunnerOut
            or BaseRunningType.StolenBase
            or BaseRunningType.StolenBaseError
            or BaseRunningType.CaughtStealing;

    public static bool IsSystem(this BaseRunningType value)
        => value is BaseRunningType.SystemSafe or BaseRunningType.SystemOut;

    /// <summary>
    /// Only these four advance types allow an RBI. Errors, stolen bases, wild pitches and passed
    /// balls do not.
    /// </summary>
    public static bool AllowsRBI(this BaseRunningType value)
        => value is BaseRunningType.SystemSafe
            or BaseRunningType.StretchSafe
            or BaseRunningType.AdvanceOnTheThrow
            or BaseRunningType.Balk;

    public static bool IsStrikeoutSafe(this BaseRunningType value)
        => value is BaseRunningType.PassedBall or BaseRunningType.WildPitch;

    /// <summary>
    /// Passed ball and wild pitch map to their AtBatResult2 counterparts; everything else maps to
    /// None. GetStrikeoutSafeType carries the mapping on to an AtBatResult.
    /// </summary>
    public static AtBatResult2 MapToAtBatResult2(this BaseRunningType value) => value switch
    {
        BaseRunningType.PassedBall => AtBatResult2.PassedBall,
        BaseRunningType.WildPitch  => AtBatResult2.WildPitch,
        _                          => AtBatResult2.None
    };

    /// <summary>
    /// Stolen-base, pickoff, passed-ball and wild-pitch outcomes, all tied to a throw by the
    /// catcher.
    /// </summary>
    public static bool AffectsCatcherThrow(this BaseRunningType value)
        => value is BaseRunningType.StolenBase
            or BaseRunningType.StolenBaseError
            or BaseRunningType.PickOffStolenBase
            or BaseRunningType.PickOffError
            or BaseRunningType.PassedBall
            or BaseRunningType.WildPitch
            or BaseRunningType.CaughtStealing
            or BaseRunningType.PickOff
            or BaseRunningType.PickedOffStealing;

    /// <summary>
    /// Running types that imply the runner was moving on the pitch, whether safe or caught.
    /// </summary>
    public static bool ShouldSetRunnerGoing(this BaseRunningType value)
        => value is BaseRunningType.StolenBase
            or BaseRunningType.StolenBaseError
            or BaseRunningType.PickOffStolenBase
            or BaseRunningType.DefensiveIndifference
            or BaseRunningType.CaughtStealing
            or BaseRunningType.PickedOffStealing;

    /// <summary>
    /// The seven event types delivered by the pitcher. ToPitchEventType maps exactly these and
    /// returns None for everything else.
    /// </summary>
    public static bool IsPitchEvent(this AtBatEventType value)
        => value is AtBatEventType.Pitch
            or AtBatEventType.PickOffAttempt
            or AtBatEventType.PickOff
            or AtBatEventType.PickOffError
            or AtBatEventType.Balk
            or AtBatEventType.IntentionalWalk
            or AtBatEventType.RunnerLeftEarly;

    /// <summary>
    /// The three pickoff event types, which ToPickOffEventType maps one-to-one.
    /// </summary>
    public static bool IsPickOffEvent(this AtBatEventType value)
        => value is AtBatEventType.PickOffAttempt or AtBatEventType.PickOff or AtBatEventType.PickOffError;

    public static PickOffEventType ToPickOffEventType(this AtBatEventType value) => value switch
    {
        AtBatEventType.PickOffAttempt => PickOffEventType.PickOffAttempt,
        AtBatEventType.PickOff        => PickOffEventType.PickOff,
        AtBatEventType.PickOffError   => PickOffEventType.PickOffError,
        _                             => PickOffEventType.None
    };

    public static PitchEventType ToPitchEventType(this AtBatEventType value) => value switch
    {
        AtBatEventType.Pitch           => PitchEventType.Pitch,
        AtBatEventType.PickOffAttempt  => PitchEventType.PickOffAttempt,
        AtBatEventType.PickOff         => PitchEventType.PickOff,
        AtBatEventType.PickOffError    => PitchEventType.PickOffError,
        AtBatEventType.Balk            => PitchEventType.Balk,
        AtBatEventType.IntentionalWalk => PitchEventType.IntentionalWalk,
        AtBatEventType.RunnerLeftEarly => PitchEventType.RunnerLeftEarly,
        _                              => PitchEventType.None
    };

    /// <summary>
    /// Compares the enum's underlying integer against the inclusive range 8 to 10. Renumbering or
    /// inserting AtBatEventType members changes which types this returns true for.
    /// </summary>
    public static bool IsDisabledForProLeagues(this AtBatEventType value)
        => (int)value is >= 8 and <= 10;

    /// <summary>
    /// The string is converted to EntityId with an explicit cast before comparison. The result is
    /// the first matching shift, or null when none matches.
    /// </summary>
    public static IGamePlayerShift? FindGamePlayerShift(this IGameTeamLineup lineup, string playerId)
        => lineup.FirstOrDefault(sh => sh.GamePlayer.Player.Id == (EntityId)playerId);

    /// <summary>
    /// Plain static helper, not an extension. Two nulls are equal, and one null is unequal to
    /// anything else. Otherwise only player, team type, bat order and position are compared, with
    /// players compared through object.Equals.
    /// </summary>
    public static bool Equals(IGamePlayerShiftInfo? a, IGamePlayerShiftInfo? b)
    {
        if (a is null)
        {
            return b is null;
        }

        return b is not null
            && Equals(a.Player, b.Player)
            && a.GameTeamType == b.GameTeamType
            && a.BatOrder == b.BatOrder
            && a.Position == b.Position;
    }

    public static bool HasPitcher(this IGameTeamLineup lineup)
    {
        ModelContract.RequiresArgumentNotNull(lineup);

        return lineup.Any(a => a.Position == FieldPosition.Pitcher);
    }

    public static bool HasBatters(this IGameTeamLineup lineup)
    {
        ModelContract.RequiresArgumentNotNull(lineup);

        // A bat order greater than zero marks a shift that is in the batting order, and the lineup
        // helpers below rely on the same rule.
        return lineup.Any(a => a.BatOrder > 0);
    }

    public static bool HasCatcher(this IGameTeamLineup lineup)
    {
        ModelContract.RequiresArgumentNotNull(lineup);

        // Null entries in the lineup are skipped here. HasPitcher and HasBatters do not guard
        // against null entries.
        return lineup.Any(player => player is not null && player.Position == FieldPosition.Catcher);
    }

    /// <summary>
    /// The ?. lets a null shift compare as a non-match instead of throwing.
    /// </summary>
    public static bool HasPlayer(this IGameTeamLineup lineup, string playerId)
        => lineup.Any(sh => sh?.Player.Id == (EntityId)playerId);

    public static IGamePlayerShiftInfo With(this IGamePlayerShiftInfo source, FieldPosition position)
        => new GamePlayerShiftInfo(source, position);

    /// <summary>
    /// Keeps team type, bat order and position from the source shift. Takes the player, roster
    /// position and number from the given GamePlayer.
    /// </summary>
    public static IGamePlayerShiftInfo With(this IGamePlayerShiftInfo source, GamePlayer player)
        => new GamePlayerShiftInfo(source.GameTeamType, source.BatOrder, player.Player, source.Position,
            player.RosterPosition, player.Number);

    /// <summary>
    /// The first element's GameTeam supplies the starting lineup that every element is checked
    /// against, so the collection is expected to hold players of one team. An empty input returns
    /// an empty sequence. The filter is lazy and runs when the result is enumerated.
    /// </summary>
    public static IEnumerable<GamePlayer> WithoutStartingLineup(this IEnumerable<GamePlayer> collection)
    {
        var lineup = collection.FirstOrDefault();
        if (lineup is null)
        {
            return Enumerable.Empty<GamePlayer>();
        }

        return collection.Where(rp => !lineup.GameTeam.StartingLineup.Any(
            p => rp.Player.Equals(p.Player)));
    }

    /// <summary>
    /// Looks for the team's highest bat order below nextBatOrder, skipping fake players. A shift
    /// with a null Player is not treated as fake. When nothing is lower, it wraps to the team's
    /// highest bat order, so nextBatOrder 1 in a nine-man order returns the batter in slot 9.
    /// </summary>
    public static IGamePlayerShiftInfo? GetPrevBatter(
        this IEnumerable<IGamePlayerShiftInfo> lineups,
        GameTeamType          teamType,
        int                   nextBatOrder)
    {
        var batter = lineups.Where(sh =>
            sh.GameTeamType == teamType
                && sh.BatOrder > 0
                && sh.BatOrder < nextBatOrder
                && sh.Player?.IsFakePlayer() != true)
            .OrderByDescending(sh => sh.BatOrder)
            .FirstOrDefault();

        if (batter is null)
        {
            batter = lineups.Where(sh =>
                sh.GameTeamType == teamType
                    && sh.BatOrder > 0
                    && sh.Player?.IsFakePlayer() != true)
                .OrderByDescending(sh => sh.BatOrder)
                .FirstOrDefault();
        }

        return batter;
    }

    /// <summary>
    /// Same wrap-around search as GetPrevBatter, but limited to shifts whose player belongs to the
    /// practice group, with no team filter. A null group returns null.
    /// </summary>
    public static IGamePlayerShiftInfo? GetPreviousGroupPlayerForPracticeSession(
        this IEnumerable<IGamePlayerShiftInfo>  lineups,
        Practice.PracticeSessionGroup?          group,
        int                                     nextBatOrder)
    {
        if (group is null)
        {
            return null;
        }

        // Materialized once because the wrap-around fallback below scans the same filtered shifts
        // a second time.
        var shifts = lineups.Where(sh => group.Players.Contains(sh.Player)).ToArray();

        var batter = shifts.Where(sh =>
            sh.BatOrder > 0
                && sh.BatOrder < nextBatOrder
                && sh.Player?.IsFakePlayer() != true)
            .OrderByDescending(sh => sh.BatOrder)
            .FirstOrDefault();

        if (batter is null)
        {
            batter = shifts.Where(sh =>
                sh.BatOrder > 0
                    && sh.Player?.IsFakePlayer() != true)
                .OrderByDescending(sh => sh.BatOrder)
                .FirstOrDefault();
        }

        return batter;
    }

    /// <summary>
    /// The team and fake-player filters apply only when teamType is known. With Unknown, the whole
    /// lineup is searched and fake players can be returned.
    /// </summary>
    public static TGamePlayerShiftInfo? GetNextBatter<TGamePlayerShiftInfo>(
        this IEnumerable<TGamePlayerShiftInfo> lineups,
        int                              prevBatOrder,
        GameTeamType                teamType)
        where TGamePlayerShiftInfo : IGamePlayerShiftInfo
    {
        if (teamType != GameTeamType.Unknown)
        {
            lineups       = lineups.Where(sh => sh.GameTeamType == teamType && sh.Player?.IsFakePlayer() != true);
            return GetNextBatter(lineups, prevBatOrder);
        }

        return GetNextBatter(lineups, prevBatOrder);
    }

    public static TGamePlayerShiftInfo? GetNextBatter<TGamePlayerShiftInfo>(
        this IEnumerable<TGamePlayerShiftInfo> lineups,
        int         prevBatOrder)
        where TGamePlayerShiftInfo : IGamePlayerShiftInfo
    {
        // Finds the lowest bat order above prevBatOrder, falling back to the lowest bat order
        // overall. prevBatOrder 9 in a nine-man order wraps to slot 1. An empty batting order
        // returns null.
        var batter = lineups.Where(sh => sh.BatOrder > 0 && sh.BatOrder > prevBatOrder).OrderBy(sh => sh.BatOrder)
            .FirstOrDefault();
        if (batter is null)
        {
            batter = lineups.Where(sh => sh.BatOrder > 0).OrderBy(sh => sh.BatOrder).FirstOrDefault();
        }

        return batter;
    }

    /// <summary>
    /// Forward counterpart of GetPreviousGroupPlayerForPracticeSession: it wraps from the last
    /// group slot to the first, and a null group returns null.
    /// </summary>
    public static IGamePlayerShiftInfo? GetNextGroupPlayerForPracticeSession(
        this IEnumerable<IGamePlayerShiftInfo>  lineups,
        Practice.PracticeSessionGroup?          group,
        int                                     prevBatOrder)
    {
        if (group is null)
        {
            return null;
        }

        var shifts = lineups.Where(sh => group.Players.Contains(sh.Player)).ToArray();

        var batter = shifts.Where(sh =>
            sh.BatOrder > 0
                && !sh.Player.IsFakePlayer()
                && sh.BatOrder > prevBatOrder)
            .OrderBy(sh => sh.BatOrder)
            .FirstOrDefault();

        if (batter is null)
        {
            batter = shifts.Where(sh => sh.BatOrder > 0 && !sh.Player.IsFakePlayer()).OrderBy(sh => sh.BatOrder)
                .FirstOrDefault();
        }

        return batter;
    }

    /// <summary>
    /// Unlike GetNextBatter, the team filter here does not exclude fake players.
    /// </summary>
    public static TGamePlayerShiftInfo? GetOnDeckPlayer<TGamePlayerShiftInfo>(
        this IEnumerable<TGamePlayerShiftInfo> lineups,
        int                              afterBatOrder, GameTeamType teamType)
        where TGamePlayerShiftInfo : IGamePlayerShiftInfo
    {
        if (teamType != GameTeamType.Unknown)
        {
            lineups = lineups.Where(sh => sh.GameTeamType == teamType);
            return GetOnDeckPlayer(lineups, afterBatOrder);
        }

        return GetOnDeckPlayer(lineups, afterBatOrder);
    }

    public static TGamePlayerShiftInfo? GetOnDeckPlayer<TGamePlayerShiftInfo>(
        this IEnumerable<TGamePlayerShiftInfo> lineups,
        int                              afterBatOrder)
        where TGamePlayerShiftInfo : IGamePlayerShiftInfo
    {
        // Same forward wrap-around as GetNextBatter: the first bat order after afterBatOrder, or
        // the lowest one when none follows.
        var player = lineups
            .Where(sh => sh.BatOrder > 0)
            .Where(gp => gp.BatOrder > afterBatOrder)
            .OrderBy(gp => gp.BatOrder)
            .FirstOrDefault();

        if (player is null)
        {
            player = lineups.Where(sh => sh.BatOrder > 0).OrderBy(gp => gp.BatOrder)
                .FirstOrDefault();
        }

        return player;
    }

    /// <summary>
    /// Positions are tried in the order given, and the first position with a match wins regardless
    /// of lineup order. With (Catcher, Pitcher), the catcher is returned whenever both are present.
    /// </summary>
    public static IGamePlayerShiftInfo? FindPlayerByPosition(this IEnumerable<IGamePlayerShiftInfo> lineups,
        GameTeamType teamType, params FieldPosition[] positions)
        => positions.Select(p => lineups.FirstOrDefault(sh => sh.GameTeamType == teamType && sh.Position == p))
            .FirstOrDefault(sh => sh is not null);

    /// <summary>
    /// A null pitch is never a bunt. Otherwise either a bunt type or a StandardBunt swing is
    /// enough.
    /// </summary>
    public static bool IsBunt(this Pitch? pitch)
        => pitch is not null && (pitch.BuntType != BuntType.None || pitch.SwingType.IsBunt());

    /// <summary>
    /// A player needs at least one non-empty name part to be valid. GamePlayer and shift validity
    /// below chain down to this check.
    /// </summary>
    public static bool IsValid(this Player player)
        => !string.IsNullOrEmpty(player.FirstName) || !string.IsNullOrEmpty(player.LastName);

    public static bool IsValid(this GamePlayer gamePlayer)
        => gamePlayer.Player is not null && gamePlayer.Player.IsValid();

    public static bool IsValid(this IGamePlayerShift gamePlayerShift)
        => gamePlayerShift.GamePlayer is not null && gamePlayerShift.GamePlayer.IsValid();

    /// <summary>
    /// True when any of the Field, Receive or Throw flags is set.
    /// </summary>
    public static bool IsFielderError(this FieldingErrors fieldingErrors)
    {
        if (fieldingErrors.HasFlag(FieldingErrors.Field)
            || fieldingErrors.HasFlag(FieldingErrors.Receive)
            || fieldingErrors.HasFlag(FieldingErrors.Throw))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts how many of Throw, Receive and Field are set, so Throw|Field gives 2.
    /// </summary>
    public static int NumOfErrors(this FieldingErrors fieldingErrors)
    {
        var counter = 0;
        if (fieldingErrors.HasFlag(FieldingErrors.Throw))
        {
            counter++;
        }

        if (fieldingErrors.HasFlag(FieldingErrors.Receive))
        {
            counter++;
        }

        if (fieldingErrors.HasFlag(FieldingErrors.Field))
        {
            counter++;
        }

        return counter;
    }

    /// <summary>
    /// putoutsAwarded is shared across calls for one play. Once it reaches numOfOutsInPlay, the
    /// attributes come back unchanged and the counter stops. Each award promotes Putout to
    /// DoublePutout to TriplePutout. With two outs and no flags, the first call sets Putout and the
    /// second sets DoublePutout. A third call changes nothing.
    /// </summary>
    public static TouchAttributes AwardPutout(this TouchAttributes touchAttributes,
        int                                                         numOfOutsInPlay, ref int putoutsAwarded)
    {
        if (putoutsAwarded >= numOfOutsInPlay)
        {
            return touchAttributes;
        }

        if (touchAttributes.HasFlag(TouchAttributes.Putout))
        {
            touchAttributes &= ~TouchAttributes.Putout;
            touchAttributes |= TouchAttributes.DoublePutout;
        }
        else if (touchAttributes.HasFlag(TouchAttributes.DoublePutout))
        {
            touchAttributes &= ~TouchAttributes.DoublePutout;
            touchAttributes |= TouchAttributes.TriplePutout;
        }
        else if (!touchAttributes.HasFlag(TouchAttributes.TriplePutout))
        {
            touchAttributes |= TouchAttributes.Putout;
        }

        putoutsAwarded++;
        return touchAttributes;
    }

    /// <summary>
    /// Putout is checked first, so if several putout flags were set the lowest count wins.
    /// AwardPutout clears the previous flag, so normally only one is set.
    /// </summary>
    public static int NumOfPutouts(this TouchAttributes touchAttributes)
    {
        if (touchAttributes.HasFlag(TouchAttributes.Putout))
        {
            return 1;
        }

        if (touchAttributes.HasFlag(TouchAttributes.DoublePutout))
        {
            return 2;
        }

        if (touchAttributes.HasFlag(TouchAttributes.TriplePutout))
        {
            return 3;
        }

        return 0;
    }

    /// <summary>
    /// prevPitchEvent and its batter shift must be non-null. The gap is the difference between the
    /// two at-bats' DisplayIndex values, forced to 1 when the inning halves differ. A gap of 0
    /// returns the batter after the previous one. A positive gap advances that many batters, so 3
    /// advances three times. A negative gap advances once.
    /// </summary>
    public static IGamePlayerShift? GetNewBatterFromPrevPitch(this IGameTeamLineup lineup,
        IPitchEvent? prevPitchEvent, IAtBatEvent atBatEvent)
    {
        var inningPassed = atBatEvent.AtBat.DisplayIndex - prevPitchEvent!.AtBat.DisplayIndex;
        if (prevPitchEvent!.AtBat.InningHalf != atBatEvent.AtBat.InningHalf)
        {
            inningPassed = 1;
        }

        if (inningPassed == 0)
        {
            return lineup.GetNextBatter(prevPitchEvent!.BatterShift!.BatOrder);
        }

        var prevBatOrder = prevPitchEvent!.BatterShift!;
        do
        {
            prevBatOrder = lineup.GetNextBatter(prevBatOrder.BatOrder);
            // Returns after the first step for a negative gap, and otherwise once the countdown
            // reaches 1.
            if (inningPassed < 0 || inningPassed == 1)
            {
                return prevBatOrder;
            }

            inningPassed--;
        }
        while (true);
    }

    public static bool ShouldCreditStrikeoutToFirstBatter(this IAtBatCount count)
        => count.Strikes == 2;

    /// <summary>
    /// A strikeout qualifies when the count already had two strikes. A walk qualifies with two
    /// balls and fewer than two strikes, or three balls and fewer than three strikes, so 3-2
    /// qualifies and 2-2 does not. Any other result returns false.
    /// </summary>
    public static bool ShouldCreditFirstPitcher(this IAtBatCount count, AtBatResult result)
        => result switch
        {
            AtBatResult.Strikeout    => count.Strikes == 2,
            AtBatResult.Walk
                or AtBatResult.IntentionalWalk => (count.Balls == 2 && count.Strikes < 2)
                                                  || (count.Balls == 3 && count.Strikes < 3),
            _ => false
        };

    /// <summary>
    /// Returns the bat order of the team's designated hitter or designated player. If none is in
    /// the batting order, it looks for a pinch hitter, pinch runner or courtesy runner whose
    /// previous non-pinch shift held one of those positions. It returns null when neither search
    /// finds one.
    /// </summary>
    public static int? FindLastDesignatedHitterOrPlayerBatOrder(this IGameTeamLineup lineup, GameTeamType teamType)
    {
        var dh = lineup.FirstOrDefault(sh =>
            sh.GameTeamType == teamType
                && sh.Position
                    is FieldPosition.DesignatedHitter
                        or FieldPosition.DesignatedPlayer
                && sh.BatOrder > 0);
        if (dh is null)
        {
            // Only GamePlayerShiftEx entries carry PrevNonPinchShift, and OfType drops every other
            // shift type.
            dh = lineup.Where(sh =>
                    sh.Position == FieldPosition.PinchHitter
                        || sh.Position == FieldPosition.PinchRunner
                        || sh.Position == FieldPosition.CourtesyRunner)
                .OfType<GamePlayerShiftEx>()
                .Select(sh => sh.PrevNonPinchShift)
                .FirstOrDefault(sh => sh is not null && sh.Position is FieldPosition.DesignatedHitter or FieldPosition.DesignatedPlayer);
        }

        return dh?.BatOrder;
    }

    /// <summary>
    /// With fewer than three outs after the event, the answer is false. After a third out, a
    /// finished at-bat or a hit on the pitch means advancing. Otherwise it advances only when no
    /// runner was retired on a non-in-play out, so an inning ending on caught stealing returns
    /// false.
    /// </summary>
    public static bool ShouldAdvanceToNextBatterAfter(this IPitchEvent prevPitchEvent)
    {
        if (prevPitchEvent.OutsCountAfter < 3)
        {
            return false;
        }

        if (prevPitchEvent.AtBat.Result != AtBatResult.None)
        {
            return true;
        }

        if (prevPitchEvent is Pitch p && p.Result.IsHit())
        {
            return true;
        }

        return !prevPitchEvent.BaseRunnings.Any(br => br.Result.IsOut() && br.Result.IsNonBallInPlay());
    }

    /// <summary>
    /// Non-pitch events pass PitchResult.None. Each base running contributes its result and whether
    /// it scored.
    /// </summary>
    public static int CalculateOneClickVideoCaptureEventDuration(this IAtBatEvent atBatEvent)
    {
        var pitch = atBatEvent as Pitch;

        return NonD1EventDurationCalculator.CalculateEventDuration(atBatEvent.AtBatEventType, atBatEvent.AtBat.Result,
            pitch is not null, pitch?.Result ?? PitchResult.None,
            atBatEvent.BaseRunnings.Select(br => Tuple.Create(br.Result, br.IsScore)).ToArray());
    }
    
    /// <summary>
    /// Phases one to three map to their numbers and Completed maps to 4. Any other phase maps to 0.
    /// </summary>
    public static int GetPhaseNumber(this LoggingPhase phase)
    {
        switch (phase)
        {
            case LoggingPhase.PhaseOne:
                return 1;

            case LoggingPhase.PhaseTwo:
                return 2;
            
            case LoggingPhase.PhaseThree:
                return 3;
            
            case LoggingPhase.Completed:
                return 4;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Indexes the array directly, so baseIndex must be within its bounds.
    /// </summary>
    public static bool HasPlayerOnBase(this IGamePlayerShiftInfo?[] runnersOnBase, int baseIndex)
        => runnersOnBase[baseIndex] is not null;

    /// <summary>
    /// True only for a non-bunt hit on a pitch whose at-bat result counts as a ball in play.
    /// </summary>
    public static bool SupportsBipTiming(this Pitch? pitch)
        => pitch is not null && pitch.Result.IsHit()
            && pitch.AtBat.Result.IsBallInPlay()
            && !pitch.AtBat.HitTrajectory.HasBunt();

    /// <summary>
    /// Only None, InProgress and Suspended qualify; any other status gives false.
    /// </summary>
    public static bool SupportsExternalCustomers(this GameLogStatus gameStatus)
        => gameStatus == GameLogStatus.None
            || gameStatus == GameLogStatus.InProgress
            || gameStatus == GameLogStatus.Suspended;

    public static bool IsProfessional(this LoggingWorkflow loggingWorkflow)
    {
        return loggingWorkflow == LoggingWorkflow.ProAdvanced
               || loggingWorkflow == LoggingWorkflow.ProBasic;
    }

    /// <summary>
    /// None and InProgress map to phase one, Suspended to phase two and Logged to Completed. Any
    /// other status throws NotSupportedException.
    /// </summary>
    public static LoggingPhase ToLogPhase(this GameLogStatus gameStatus)
    {
        switch (gameStatus)
        {
            case GameLogStatus.None:
            case GameLogStatus.InProgress:
                return LoggingPhase.PhaseOne;

            case GameLogStatus.Suspended:
                return LoggingPhase.PhaseTwo;

            case GameLogStatus.Logged:
                return LoggingPhase.Completed;

            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// External users go by LogStatus and internal users by LogPhase, so the same game can be
    /// completed for one and not the other.
    /// </summary>
    public static bool IsGameCompleted(this Game game, bool isExternalUser)
        => (isExternalUser && game.LogStatus == GameLogStatus.Logged)
            || (!isExternalUser && game.LogPhase == LoggingPhase.Completed);

    /// <summary>
    /// Works on asset.Clone() rather than on each input asset. The flag records whether removing
    /// the as-logged no-video clip happened for any asset. An asset is dropped once it has no angle
    /// videos left.
    /// </summary>
    public static (VideoAsset[] assets, bool noVideoAssetExists) RemoveNoVideoAssets(
        this IEnumerable<VideoAsset> assets)
    {
        var finalAssets = new List<VideoAsset>();
        var noVideoAssetExists = false;

        foreach (var asset in assets)
        {
            var clone = asset.Clone();
            noVideoAssetExists |= clone.RemoveAsLoggedClipIfNoVideo();

            if (clone.AngleVideos.Any())
            {
                finalAssets.Add(clone);
            }
        }

        return (finalAssets.ToArray(), noVideoAssetExists);
    }

    /// <summary>
    /// TrackMan files of any version, Charts643 and portable files map to TrackMan. Yakkertech maps
    /// to TrackMan only when the flag is set. Unknown maps to Unknown, and unlisted values throw.
    /// </summary>
    public static ExternalSourceType ToFileType(this FileTypeVersion fileTypeVersion, bool treatYakkertechAsTrackMan)
    {
        return fileTypeVersion switch
        {
            FileTypeVersion.Unknown                                                   => ExternalSourceType.Unknown,
            FileTypeVersion.TrackManV2 or FileTypeVersion.TrackManV3 or FileTypeVersion.Charts643
                or FileTypeVersion.TrackManPortable                                   => ExternalSourceType.TrackMan,
            FileTypeVersion.HawkEye                                                   => ExternalSourceType.HawkEye,
            FileTypeVersion.Yakkertech => treatYakkertechAsTrackMan
                                              ? ExternalSourceType.TrackMan
                                              : ExternalSourceType.Yakkertech,
            FileTypeVersion.FlightScope          => ExternalSourceType.FlightScope,
            FileTypeVersion.PelberiaPitchCharts   => ExternalSourceType.PelberiaPitchCharts,
            _ => throw new ArgumentOutOfRangeException(nameof(fileTypeVersion), fileTypeVersion, null)
        };
    }

    /// <summary>
    /// Unlike ToFileType, Yakkertech always maps to TrackMan and Charts643 keeps its own type.
    /// Unknown and FlightScope throw.
    /// </summary>
    public static DataSourceType ToDataSourceType(this FileTypeVersion fileTypeVersion)
    {
        return fileTypeVersion switch
        {
            FileTypeVersion.TrackManV2 or FileTypeVersion.TrackManV3 or FileTypeVersion.Yakkertech
                or FileTypeVersion.TrackManPortable => DataSourceType.TrackMan,
            FileTypeVersion.HawkEye                 => DataSourceType.HawkEye,
            FileTypeVersion.Charts643               => DataSourceType.Chart643,
            FileTypeVersion.PelberiaPitchCharts      => DataSourceType.PelberiaPitchCharts,
            _                                       => throw new ArgumentOutOfRangeException(nameof(fileTypeVersion), fileTypeVersion, null)
        };
    }

    /// <summary>
    /// The three pitch-chart data sources collapse into one external type. Any other type, Chart643
    /// included, throws.
    /// </summary>
    public static ExternalSourceType ToExternalSourceType(this DataSourceType dataSourceType)
    {
        return dataSourceType switch
        {
            DataSourceType.TrackMan                                               => ExternalSourceType.TrackMan,
            DataSourceType.HawkEye                                                => ExternalSourceType.HawkEye,
            DataSourceType.PelberiaPitchCharts or DataSourceType.PelberiaPitchChartsHome or DataSourceType.PelberiaPitchChartsAway  => ExternalSourceType.PelberiaPitchCharts,
            _                                                                     => throw new ArgumentOutOfRangeException(nameof(dataSourceType), dataSourceType, null)
        };
    }

    /// <summary>
    /// All over an empty collection returns true, so an event with no assets or no clips counts as
    /// as-logged only.
    /// </summary>
    public static bool ContainsOnlyAsLogged(this IAtBatVideoEvent videoEvent)
    {
        return videoEvent.Assets.All(a => a.AngleVideos.All(v => v.Angle.Angle == VideoCameraAngle.AsLogged));
    }

    /// <summary>
    /// An asset counts if any of its clips is not as-logged or has a real start asset id. A clip
    /// with a null Angle counts as not as-logged. An InvalidVideoClipException marks only that
    /// asset as not counting, and the scan goes on to the next one. No assets gives false.
    /// </summary>
    public static bool IsValidVideo(this IEventAssetsCollection assets)
    {
        return assets.Any
        (
            a =>
            {
                try
                {
                    return a.AngleVideos.Any(
                        v => v.Angle?.Angle != VideoCameraAngle.AsLogged
                             || v.StartAssetId != VideoAsset.NoVideoAssetId);
                }
                catch (InvalidVideoClipException)
                {
                    return false;
                }
            }
        );
    }

    /// <summary>
    /// Home is encoded as base 0, so a run to home is measured from 4. From 2 to home gives 4 - 2 =
    /// 2, from 1 to 3 gives 2, and staying on a base, including 0 to 0, gives 0.
    /// </summary>
    public static int CalculateNumOfBasesAdvanced(this BaseRunning run)
    {
        if (run.FromBase == run.ToBase)
        {
            return 0;
        }

        // home
        if (run.ToBase == 0)
        {
            return 4 - run.FromBase;
        }

        return run.ToBase - run.FromBase;
    }
    
    /// <summary>
    /// One component is always accepted. Two are accepted when the first has a start position and
    /// the last has an end position. Zero or three or more are rejected.
    /// </summary>
    public static bool AreValid(this IReadOnlyList<VideoComponent> videoComponents)
    {
        return videoComponents.Count == 1
               || (videoComponents.Count() == 2
                   && videoComponents.First().PositionStart.HasValue
                   && videoComponents.Last().PositionEnd.HasValue);
    }

    /// <summary>
    /// A walk passes both checks and gives true. A strikeout is not in play but is missing from
    /// ShouldAddRbi, so it gives false. A pitch hit into play still needs its at-bat result in the
    /// RBI list.
    /// </summary>
    public static bool ShouldAwardRbi(this Pitch pitch)
    {
        return (pitch.Result is PitchResult.HitIntoPlay || pitch.AtBat.Result.IsNonBallInPlay())
               && pitch.AtBat.Result.ShouldAddRbi();    
    }
    /// <summary>
    /// A null event or null Assets collection gives false. Otherwise the event has video when any
    /// clip has a real start asset id.
    /// </summary>
    public static bool HasVideo(this IVideoEvent videoEvent)
        => videoEvent?.Assets?.SelectMany(a => a.AngleVideos).Any(v => v.StartAssetId != VideoAsset.NoVideoAssetId)
            ?? false;

    /// <summary>
    /// Builds a unique and friendly name for game exporting. Used for folders and ZIP files.
    /// </summary>
    /// <param name="game">The actual game.</param>
    /// <param name="atCaption">The at caption.</param>
    /// <param name="dh1Caption">The DH1 caption.</param>
    /// <param name="dh2Caption">The DH2 caption.</param>
    /// <returns>The built file name.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    /// <exception cref="ArgumentException">If the game is not supported.</exception>
    public static string GetGameExportFileName(this Game game, string atCaption, string dh1Caption, string dh2Caption)
    {
        if (game is null)
        {
            throw new ArgumentNullException(nameof(game));
        }

        // Practice sessions and other aggregate roots are rejected; only plain games get this
        // naming.
        if (game.AggregateRootType != AggregateRootType.Game)
        {
            throw new ArgumentException();
        }

        // Produces the date as yyyy-MM-dd, then away team, the at caption, home team, an optional
        // double-header part and the league, with spaces removed from the names. For example,
        // "North Stars" becomes NorthStars.
        return BuildAwayAtHomeExportFileName(game, atCaption, dh1Caption, dh2Caption);
    }

    /// <summary>
    /// Builds a unique and friendly name for sim game exporting. Used for folders and ZIP files.
    /// </summary>
    /// <param name="session">The actual practice session.</param>
    /// <param name="atCaption">The at caption.</param>
    /// <param name="dh1Caption">The DH1 caption.</param>
    /// <param name="dh2Caption">The DH2 caption.</param>
    /// <param name="practiceTypeLocalizedName">Name of the practice type localized.</param>
    /// <returns>The built file name.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    /// <exception cref="ArgumentException">If the session is not a sim game.</exception>
    public static string GetSimGameExportFileName(this Baseball.Model.Practice.PracticeSession session,
        string atCaption, string dh1Caption, string dh2Caption, string practiceTypeLocalizedName)
    {
        if (session is null)
        {
            throw new ArgumentNullException(nameof(session));
        }

        // Any practice type other than SimGame is rejected before the shared builder runs.
        if (session.PracticeType != Baseball.Model.Practice.PracticeSessionType.SimGame)
        {
            throw new ArgumentException("Practice session must be a sim game.", nameof(session));
        }

        // Shares the away-at-home format with regular games and adds the localized practice type
        // as a trailing part.
        return BuildAwayAtHomeExportFileName(session, atCaption, dh1Caption, dh2Caption, practiceTypeLocalizedName);
    }

    private static string BuildAwayAtHomeExportFileName(Game game, string atCaption, string dh1Caption,
        string dh2Caption, string? practiceTypeLocalizedName = null)
    {
        // A missing away team becomes an empty segment, because RemoveExportFileNameSpaces turns
        // null into an empty string. The home team, season and league are read without null
        // checks.
        var awayTeamName = RemoveExportFileNameSpaces(game.AwayTeam?.Team.FullName);
        var homeTeamName = RemoveExportFileNameSpaces(game.HomeTeam.Team.FullName);
        var dhPart = GetExportFileNameDoubleHeaderPart(game.DoubleHeader, dh1Caption, dh2Caption);
        var leagueName = RemoveExportFileNameSpaces(game.Season.League.Name);

        // dhPart already ends with an underscore when present and is empty otherwise, so a single
        // game does not get a doubled separator.
        var fileName = $"{game.Date:yyyy-MM-dd}_{awayTeamName}_{atCaption}_{homeTeamName}_{dhPart}{leagueName}";
        return AppendExportFileNamePracticeTypeSuffix(fileName, practiceTypeLocalizedName);
    }

    /// <summary>
    /// Builds a unique and friendly name for batting practice or bullpen exporting. Used for folders and ZIP files.
    /// </summary>
    /// <param name="game">The actual practice session.</param>
    /// <param name="practiceTypeLocalizedName">Name of the practice type localized.</param>
    /// <returns>The built file name.</returns>
    /// <exception cref="ArgumentNullException">If a required parameter is null.</exception>
    /// <exception cref="ArgumentException">If the game is not supported.</exception>
    public static string GetBattingPracticeOrBullpenExportFileName(this Game game, string practiceTypeLocalizedName)
    {
        if (game is null)
        {
            throw new ArgumentNullException(nameof(game));
        }

        // Only Bullpen and BattingPractice sessions are accepted. The exception message is the
        // parameter name.
        if (!IsPracticeSessionOfType(game, Practice.PracticeSessionType.Bullpen,
                Practice.PracticeSessionType.BattingPractice))
        {
            throw new ArgumentException(nameof(game));
        }

        var homeTeamName = RemoveExportFileNameSpaces(game.HomeTeam.Team.FullName);
        var leagueName = RemoveExportFileNameSpaces(game.Season.League.Name);

        // Practice sessions have no opponent, so the name is just the date, home team and league,
        // plus the practice type suffix.
        var fileName = $"{game.Date:yyyy-MM-dd}_{homeTeamName}_{leagueName}";
        return AppendExportFileNamePracticeTypeSuffix(fileName, practiceTypeLocalizedName);
    }

    /// <summary>
    /// Uses the team's string form. An index of 0 or below adds nothing, and 2 gives the team name
    /// followed by " (2)".
    /// </summary>
    public static string ExtendNameWithIndexIfNotZero(this GameTeam team, int index)
    {
        var indexNamePart = string.Empty;
        if (index > 0)
        {
            indexNamePart = $" ({index})";
        }

        return $"{team}{indexNamePart}";
    }

    /// <summary>
    /// The three results where the batter swung and was not just taking the pitch.
    /// </summary>
    public static bool IsSwingTypeFull(this PitchResult value) => value switch
    {
        PitchResult.FoulBall         => true,
        PitchResult.HitIntoPlay      => true,
        PitchResult.SwingingStrike => true,
        _                          => false
    };

    /// <summary>
    /// Only Home and Away can be inverted; any other value throws.
    /// </summary>
    public static GameTeamType Invert(this GameTeamType value) => value switch
    {
        GameTeamType.Home => GameTeamType.Away,
        GameTeamType.Away => GameTeamType.Home,
        _                 => throw new NotSupportedException<GameTeamType>(value)
    };

    /// <summary>
    /// Right, Left and Switch map to 0, 1 and 2, and any other hand maps to -1.
    /// </summary>
    public static int ToDbHand(this Hand value) => value switch
    {
        Hand.Right => 0,
        Hand.Left  => 1,
        Hand.Switch => 2,
        _                 => -1
    };

    /// <summary>
    /// Switch and any other value come back unchanged.
    /// </summary>
    public static Hand Invert(this Hand value) => value switch
    {
        Hand.Left   => Hand.Right,
        Hand.Right  => Hand.Left,
        _           => value
    };

    /// <summary>
    /// An existing snapshot is returned as is, and any other lineup is wrapped in a new
    /// GameTeamLineupSnapshot.
    /// </summary>
    public static IGameTeamLineup GetSnapshot(this IGameTeamLineup source)
    {
        return source as GameTeamLineupSnapshot ?? new GameTeamLineupSnapshot(source);
    }

    /// <summary>
    /// The three pickoff kinds map one-to-one. Dik, Pick and SealOff all collapse to
    /// PickOffAttempt, and unknown values throw.
    /// </summary>
    public static AtBatEventType ToAtBatEventType(this PickOffEventType value)
    {
        return value switch
        {
            PickOffEventType.None              => AtBatEventType.None,
            PickOffEventType.PickOffAttempt => AtBatEventType.PickOffAttempt,
            PickOffEventType.PickOff   => AtBatEventType.PickOff,
            PickOffEventType.PickOffError   => AtBatEventType.PickOffError,
            PickOffEventType.Dik or PickOffEventType.Pick or PickOffEventType.SealOff => AtBatEventType.PickOffAttempt,
            _                                  => throw new NotSupportedException<PickOffEventType>(value)
        };
    }

    /// <summary>
    /// Mirrors ToAtBatEventType, using PitchEventType as the target enum.
    /// </summary>
    public static PitchEventType ToPitchEventType(this PickOffEventType value)
    {
        return value switch
        {
            PickOffEventType.None              => PitchEventType.None,
            PickOffEventType.PickOffAttempt => PitchEventType.PickOffAttempt,
            PickOffEventType.PickOff   => PitchEventType.PickOff,
            PickOffEventType.PickOffError   => PitchEventType.PickOffError,
            PickOffEventType.Dik or PickOffEventType.Pick or PickOffEventType.SealOff => PitchEventType.PickOffAttempt,
            _                                  => throw new NotSupportedException<PickOffEventType>(value)
        };
    }

    #region Game log rules

    /// <summary>
    /// Folds all three pickoff event types into PickOff and leaves other types unchanged.
    /// </summary>
    public static AtBatEventType SimplifyPickOff(this AtBatEventType value)
        => value is AtBatEventType.PickOffAttempt or AtBatEventType.PickOff or AtBatEventType.PickOffError
            ? AtBatEventType.PickOff
            : value;

    public static bool IsSacrifice(this BuntType value)
        => value is BuntType.Sacrifice or BuntType.StandardSacrifice;

    public static bool IsBipBunt(this BuntType value)
        => value is BuntType.Blooper or BuntType.Dribbler or BuntType.Pop or BuntType.Line or BuntType.Flare;

    /// <summary>
    /// The checks run in order and the first match wins. A result that is both an intentional ball
    /// and a ball yields I, and a swinging strike yields S before the general strike check gives C.
    /// Anything unmatched yields P.
    /// </summary>
    internal static string GetAbbreviation(this PitchResult value)
    {
        if (PitchResultMapper.IsIntentionalBall(value))
        {
            return "I";
        }

        if (PitchResultMapper.IsBall(value))
        {
            return "B";
        }

        if (PitchResultMapper.IsStrikeSwing(value))
        {
            return "S";
        }

        if (PitchResultMapper.IsStrike(value))
        {
            return "C";
        }

        if (PitchResultMapper.IsFoul(value))
        {
            return "F";
        }

        if (PitchResultMapper.IsHit(value))
        {
            return "X";
        }

        return "P";
    }

    /// <summary>
    /// Only StandardBunt counts, while Pitch.IsBunt also looks at the pitch's bunt type.
    /// </summary>
    public static bool IsBunt(this SwingType swingType) { return swingType == SwingType.StandardBunt; }

    #endregion

    /// <summary>
    /// An empty collection returns a default PlayerStatistics. W, L, G and GS are averaged and
    /// rounded to whole numbers, and ERA to two decimals. Math.Round defaults to rounding half to
    /// even, so averages of 1.5 and 2.5 both become 2. The collection is enumerated once per
    /// statistic.
    /// </summary>
    internal static PlayerStatistics Average(this IEnumerable<PlayerStatistics> collection)
    {
        PlayerStatistics average = new PlayerStatistics();
        if (collection.Any())
        {
            average.W = Convert.ToInt32(Math.Round(collection.Average(s => s.W)));
            average.L = Convert.ToInt32(Math.Round(collection.Average(s => s.L)));
            average.ERA = Convert.ToSingle(Math.Round(collection.Average(s => s.ERA), 2));
            average.G = Convert.ToInt32(Math.Round(collection.Average(s => s.G)));
            average.GS = Convert.ToInt32(Math.Round(collection.Average(s => s.GS)));
        }

        return average;
    }

    /// <summary>
    /// Returns the first as-logged clip across all assets of the given type, or null.
    /// </summary>
    public static VideoClip? GetAsLoggedVideoClip(this IEventAssetsCollection assets, VideoAssetType assetType)
    {
        return assets.Where(a => a.AssetType == assetType).SelectMany(a => a.AngleVideos)
            .FirstOrDefault(v => v.Angle.IsAsLogged);
    }

    /// <summary>
    /// As-logged clips are excluded even when their angle equals the requested one.
    /// </summary>
    public static VideoClip? GetAngleVideoClip(this IEventAssetsCollection assets, VideoAssetType assetType,
        VideoCameraAngle angle)
    {
        return assets.Where(a => a.AssetType == assetType).SelectMany(a => a.AngleVideos)
            .FirstOrDefault(v => !v.Angle.IsAsLogged && v.Angle.Angle == angle);
    }

    /// <summary>
    /// Lazy sequence of every non-as-logged clip for the asset type, evaluated when enumerated.
    /// </summary>
    public static IEnumerable<VideoClip> GetNonAsLoggedVideoClips(
        this IEventAssetsCollection assets,
        VideoAssetType              assetType)
    {
        return assets.Where(a => a.AssetType == assetType).SelectMany(a => a.AngleVideos)
            .Where(v => !v.Angle.IsAsLogged);
    }

    // Game Exporting
    #region Game Exporting

    private static string GetExportFileNameDoubleHeaderPart(DoubleHeader doubleHeader, string dh1Caption,
        string dh2Caption)
    {
        // Hyphens and spaces are stripped from the caption and an underscore is appended, so
        // "DH-1" becomes "DH1_". Games that are not part of a double header get an empty part.
        return doubleHeader switch
        {
            DoubleHeader.Game1 => $"{RemoveExportFileNameSpaces(dh1Caption?.Replace("-", string.Empty))}_",
            DoubleHeader.Game2 => $"{RemoveExportFileNameSpaces(dh2Caption?.Replace("-", string.Empty))}_",
            _                  => string.Empty
        };
    }

    /// <summary>
    /// A null or empty practice type leaves the name as is; otherwise the name gets an underscore
    /// and the space-free practice type.
    /// </summary>
    private static string AppendExportFileNamePracticeTypeSuffix(string fileName, string? practiceTypeLocalizedName)
        => string.IsNullOrEmpty(practiceTypeLocalizedName)
            ? fileName
            : fileName + "_" + RemoveExportFileNameSpaces(practiceTypeLocalizedName);

    /// <summary>
    /// Only spaces are removed; other characters pass through. A null value becomes an empty
    /// string.
    /// </summary>
    private static string RemoveExportFileNameSpaces(string? value) => value?.Replace(" ", string.Empty) ?? string.Empty;

    public static bool IsPracticeSessionOfType(
        this IReadOnlyGame game,
        params Practice.PracticeSessionType[] types)
    {
        // A multi-session session is checked by SessionType first, then a PracticeSession by
        // PracticeType. Any other game returns false.
        return (game as MultiGame.IMultiSessionSession) is { } multiSessionSession
            ? types.Contains(multiSessionSession.SessionType)
            : (game as Practice.PracticeSession) is { } practiceSession
                ? types.Contains(practiceSession.PracticeType)
                : false;
    }

    #endregion
}
