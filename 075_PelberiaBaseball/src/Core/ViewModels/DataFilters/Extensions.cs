/*
 * Maps menu items to sections of a DataFilter and player filter types to localized display names.
 * The view model base class uses GetFilterByMenu to resolve its Filter property. When a menu item
 * has no mapped section the result is null, and when a player type is unmapped the name is an
 * empty string. The five player menu items do not map to a fixed property; they choose between the
 * main player filter and a per-type filter depending on what the main filter currently holds. Both
 * methods are stateless lookups.
 */
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Filtering;
using DataFilter = Pelberia.Baseball.Model.DataFilters.DataFilter;
using IDataFilter = Pelberia.Baseball.Model.DataFilters.IDataFilter;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

/// <summary>
/// Holds stateless extension helpers for the data filter view models; neither method changes the
/// filter it reads.
/// </summary>
public static class Extensions
{
   /// <summary>
   /// Most items map directly to one property, although some names differ, such as RunnersOnBase to
   /// BaserunnersFilter, ByPosition to BattingPositionFilter and BIPType to BipTypeFilter. For
   /// Pitchers, Batters, Fielders, BaseRunners and Catchers, the main player filter is returned
   /// unless it already has a type that is not None and differs from the menu's type, in which case
   /// the per-type filter is returned. Example: if the main filter is set to Pitcher, Batters
   /// returns GetMultiplePlayersFilterByType for the batter type, while Pitchers returns
   /// MainPlayerFilter. A None main filter always yields MainPlayerFilter. None and any unlisted
   /// item fall through to null, so a menu item added without a case gives a view model a null
   /// Filter, and its OnNavigated then returns early.
   /// </summary>
   internal static IDataFilter? GetFilterByMenu(this DataFilter filter, DataFilterMenuItem menu) =>
      menu switch
      {
         DataFilterMenuItem.RunnersOnBase            => filter.BaserunnersFilter,
         DataFilterMenuItem.Count                    => filter.CountFilter,
         DataFilterMenuItem.Innings                  => filter.InningsFilter,
         DataFilterMenuItem.Outs                     => filter.OutsFilter,
         DataFilterMenuItem.PitchCount               => filter.PitchCountFilter,
         DataFilterMenuItem.PitchSequence            => filter.PitchSequenceFilter,
         DataFilterMenuItem.Score                    => filter.ScoreFilter,
         DataFilterMenuItem.PitchTypeVelocity        => filter.PitchTypeVelocityFilter,
         DataFilterMenuItem.Games                    => filter.GamesFilter,
         DataFilterMenuItem.GameType                 => filter.GameTypeFilter,
         DataFilterMenuItem.Conference               => filter.ConferenceFilter,
         DataFilterMenuItem.Division                 => filter.DivisionFilter,
         DataFilterMenuItem.Labels                   => filter.LabelsFilter,
         DataFilterMenuItem.BattingOrder             => filter.BattingOrderFilter,
         DataFilterMenuItem.ByPosition               => filter.BattingPositionFilter,
         DataFilterMenuItem.FielderPosition          => filter.FielderPositionFilter,
         DataFilterMenuItem.FielderTouchOrder        => filter.FielderTouchOrderFilter,
         DataFilterMenuItem.PreviousFielder          => filter.PreviousFielderFilter,
         DataFilterMenuItem.NextFielder              => filter.NextFielderFilter,
         DataFilterMenuItem.FielderThrowToBase       => filter.FielderThrowToBaseFilter,
         DataFilterMenuItem.FielderThrowAccuracy     => filter.FielderThrowAccuracyFilter,
         DataFilterMenuItem.FielderThrowType         => filter.FielderThrowTypeFilter,
         DataFilterMenuItem.FielderFieldingType      => filter.FielderFieldingTypeFilter,
         DataFilterMenuItem.FielderFieldingDirection => filter.FielderFieldingDirectionFilter,
         DataFilterMenuItem.FielderFieldingExtraEffort => filter.FielderFieldingExtraEffortFilter,
         DataFilterMenuItem.BipResult                => filter.BipResultFilter,
         DataFilterMenuItem.BipHardness              => filter.BipHardnessFilter,
         DataFilterMenuItem.NonBipResult             => filter.NonBipResultFilter,
         DataFilterMenuItem.PickoffAttempts          => filter.PickoffAttemptsFilter,
         DataFilterMenuItem.PitchResult              => filter.PitchResultFilter,
         DataFilterMenuItem.LeftRight                => filter.LeftRightFilter,
         DataFilterMenuItem.Bunts                    => filter.BuntsFilter,
         DataFilterMenuItem.BIPType                  => filter.BipTypeFilter,
         DataFilterMenuItem.InZone                   => filter.InZoneFilter,
         DataFilterMenuItem.PitchExecution           => filter.PitchExecutionFilter,
         DataFilterMenuItem.IntendedPitchZone        => filter.IntendedPitchZoneFilter,
         DataFilterMenuItem.StartBaserunnerLocation  => filter.StartBaserunnerLocationFilter,
         DataFilterMenuItem.EndBaserunnerLocation    => filter.EndBaserunnerLocationFilter,
         DataFilterMenuItem.PitcherPitchDelivery     => filter.PitcherPitchDeliveryFilter,
         DataFilterMenuItem.PitcherMoundPosition     => filter.PitcherMoundPositionFilter,
         DataFilterMenuItem.PitcherLegKick           => filter.PitcherLegKickFilter,
         DataFilterMenuItem.PitcherArmReleaseAngle   => filter.PitcherArmReleaseAngleFilter,
         DataFilterMenuItem.BatterHands              => filter.BatterHandsFilter,
         DataFilterMenuItem.BatterStride             => filter.BatterStrideFilter,
         DataFilterMenuItem.BatterLegKick            => filter.BatterLegKickFilter,
         DataFilterMenuItem.BatterSwingType          => filter.BatterSwingTypeFilter,
         DataFilterMenuItem.CatcherBlocks            => filter.CatcherBlocksFilter,
         DataFilterMenuItem.CatcherThrows            => filter.CatcherThrowsFilter,
         DataFilterMenuItem.Pitchers or DataFilterMenuItem.Batters or DataFilterMenuItem.Fielders
                                                     or DataFilterMenuItem.BaseRunners
                                                     or DataFilterMenuItem.Catchers =>
            filter.MainPlayerFilter.PlayerType != menu.GetPlayerFilterType() && filter.MainPlayerFilter.PlayerType != PlayerFilterType.None
               ? filter.GetMultiplePlayersFilterByType(menu.GetPlayerFilterType())
               : filter.MainPlayerFilter,
         DataFilterMenuItem.DataSource               => filter.DataSourceFilter,
         DataFilterMenuItem.EventTypes               => filter.EventTypesFilter,
         DataFilterMenuItem.BaserunnerMovement       => filter.BaserunnerMovementFilter,
         DataFilterMenuItem.CameraAngle              => filter.CameraAngleFilter,
         DataFilterMenuItem.BipZone                  => filter.BipZoneFilter,
         DataFilterMenuItem.GameStartDate            => filter.GameStartDateFilter,
         DataFilterMenuItem.GameEndDate              => filter.GameEndDateFilter,
         DataFilterMenuItem.PreviousGames            => filter.PreviousGamesFilter,
         DataFilterMenuItem.PreviousAtBats           => filter.PreviousAtBatsFilter,
         DataFilterMenuItem.GameDayOfTheWeek         => filter.GameDayOfTheWeekFilter,
         DataFilterMenuItem.CatcherPopTime           => filter.CatcherPopTimeFilter,
         DataFilterMenuItem.BatterExitVelocity       => filter.BatterExitVelocityFilter,
         DataFilterMenuItem.PitchTypeSpinRate        => filter.PitchTypeSpinRateFilter,
         DataFilterMenuItem.PitchTypeExtensionFeet   => filter.PitchTypeExtensionFeetFilter,
         DataFilterMenuItem.PitchTypeTilt            => filter.PitchTypeTiltFilter,
         DataFilterMenuItem.PitchTypeEffectiveVelocity => filter.PitchTypeEffectiveVelocityFilter,
         DataFilterMenuItem.BatterLaunchAngle        => filter.BatterLaunchAngleFilter,
         DataFilterMenuItem.PitchTypeHorizontalBreak => filter.PitchTypeHorizontalBreakFilter,
         DataFilterMenuItem.PitchTypeVerticalBreak   => filter.PitchTypeVerticalBreakFilter,
         DataFilterMenuItem.PitchTypeInducedVerticalBreak => filter.PitchTypeInducedVerticalBreakFilter,
         DataFilterMenuItem.PitchTypeVerticalReleaseAngle => filter.PitchTypeVerticalReleaseAngleFilter,
         DataFilterMenuItem.PitchTypeHorizontalReleaseAngle => filter.PitchTypeHorizontalReleaseAngleFilter,
         DataFilterMenuItem.PitchTypeSpinAxis        => filter.PitchTypeSpinAxisFilter,
         DataFilterMenuItem.PitchTypeVerticalApproachAngle => filter.PitchTypeVerticalApproachAngleFilter,
         DataFilterMenuItem.PitchTypeHorizontalApproachAngle => filter.PitchTypeHorizontalApproachAngleFilter,
         DataFilterMenuItem.PitchTypeReleaseHeight   => filter.PitchTypeReleaseHeightFilter,
         DataFilterMenuItem.PitchTypeReleaseSide     => filter.PitchTypeReleaseSideFilter,
         DataFilterMenuItem.PitchTypeHomePlateSpeed  => filter.PitchTypeHomePlateSpeedFilter,
         DataFilterMenuItem.PitchTypeTimeToHomePlate => filter.PitchTypeTimeToHomePlateFilter,
         DataFilterMenuItem.BatterDirection          => filter.BatterDirectionFilter,
         DataFilterMenuItem.BatterHitSpinRate        => filter.BatterHitSpinRateFilter,
         DataFilterMenuItem.BatterBearing            => filter.BatterBearingFilter,
         DataFilterMenuItem.BatterEstimatedHitDistance => filter.BatterEstimatedHitDistanceFilter,
         DataFilterMenuItem.BatterLastTrackedDistance => filter.BatterLastTrackedDistanceFilter,
         DataFilterMenuItem.BatterHangTime           => filter.BatterHangTimeFilter,
         DataFilterMenuItem.BatterSwingResult        => filter.BatterSwingResultFilter,
         DataFilterMenuItem.PracticeType             => filter.PracticeTypeFilter,
         _                                           => null
      };

   /// <summary>
   /// Labels come from the Master resource class, with Baserunner mapped to Master.BaseRunner. None
   /// or any other value returns string.Empty, so callers should treat an empty result as meaning
   /// no name.
   /// </summary>
   public static string GetName(this PlayerFilterType playerFilterType) =>
      playerFilterType switch
      {
         PlayerFilterType.Pitcher    => Master.Pitcher,
         PlayerFilterType.Batter     => Master.Batter,
         PlayerFilterType.Fielder    => Master.Fielder,
         PlayerFilterType.Baserunner => Master.BaseRunner,
         PlayerFilterType.Catcher    => Master.Catcher,
         _                           => string.Empty
      };
}
