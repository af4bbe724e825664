/*
 * Builds the single shared table that maps each filter type to the converter producing its string
 * query expression. DataFilterStringExpressionConverter reaches this table through Instance, so
 * every composite DataFilter, and any DataFilter nested inside one, has its children looked up
 * here. Each registration creates one converter instance, which is reused for every lookup of that
 * filter type. A filter whose exact runtime type is not registered below cannot be converted, and
 * the lookup fails with KeyNotFoundException.
 */
using Pelberia.Baseball.Model.DataFilters.BaserunnerMovement;
using Pelberia.Baseball.Model.DataFilters.PlayerSeasons;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

public sealed class DataFilterStringExpressionConverterFactory : DataFilterExpressionConverterFactory<DataFilterStringExpression?>
{
    /// <summary>
    /// Created during static initialization. The DataFilterStringExpressionConverter registered in
    /// the constructor does not read Instance until its Lazy factory is first used, so construction
    /// never observes Instance while it is still null.
    /// </summary>
    public static readonly DataFilterStringExpressionConverterFactory Instance = new();

    /// <summary>
    /// Registration order does not affect lookups, but each filter type may appear only once.
    /// Register adds to a Dictionary, so a second registration of the same type throws
    /// ArgumentException and initialization of Instance fails.
    /// </summary>
    internal DataFilterStringExpressionConverterFactory()
    {
        // Registering DataFilter itself lets a composite filter appear as a child of another
        // composite. Its children are then converted recursively through this same table.
        Register<DataFilter, DataFilterStringExpressionConverter>();
        Register<PlayerFilter, PlayerFilterExpressionConverter>();
        Register<PlayerSeasonsFilter, PlayerSeasonsFilterExpressionConverter>();
        Register<MultiplePlayersFilter, MultiplePlayerFilterExpressionConverter>();
        Register<GamesFilter, GamesExpressionConverter>();
        Register<PitchSequenceFilter, PitchSequenceExpressionConverter>();
        Register<PitchCountFilter, PitchCountExpressionConverter>();
        // CountFilter goes to CountExpressionConverter, which ORs its lead, balls, strikes and
        // exact-count parts.
        Register<CountFilter, CountExpressionConverter>();
        Register<BaserunnersFilter, BaserunnersExpressionConverter>();
        Register<InningsFilter, InningsExpressionConverter>();
        Register<OutsFilter, OutsExpressionConverter>();
        Register<ScoreFilter, ScoreExpressionConverter>();
        Register<PitchTypeVelocityFilter, PitchTypeVelocityExpressionConverter>();
        Register<BattingOrderFilter, BattingOrderExpressionConverter>();
        Register<BattingPositionFilter, BattingPositionExpressionConverter>();
        Register<PickoffAttemptsFilter, PickoffAttemptsExpressionConverter>();
        Register<PitchResultFilter, PitchResultExpressionConverter>();
        Register<LeftRightFilter, LeftRightExpressionConverter>();
        Register<BuntsFilter, BuntsExpressionConverter>();
        Register<BipTypeFilter, BipTypeExpressionConverter>();
        Register<NonBipResultFilter, NonBipResultExpressionConverter>();
        Register<BipResultFilter, BipResultExpressionConverter>();
        Register<DataSourceFilter, DataSourceFilterExpressionConverter>();
        Register<EventTypesFilter, EventTypesFilterExpressionConverter>();
        Register<InZoneFilter, InZoneExpressionConverter>();
        Register<BaserunnerMovementFilter, BaserunnerMovementExpressionConverter>();
        // CameraAngleExpressionConverter returns an empty expression, not null, when no angle is
        // selected.
        Register<CameraAngleFilter, CameraAngleExpressionConverter>();
        // BipZoneExpressionConverter returns null for an empty filter. Composite conversion
        // already skips empty children, so that null path is reached only through direct calls.
        Register<BipZoneFilter, BipZoneExpressionConverter>();
        // The fielder converters are generic over the filter type, so each registration closes the
        // generic with the same type it is keyed by, which keeps the wrapper's cast consistent.
        Register<FielderPositionFilter, FielderPositionExpressionConverter<FielderPositionFilter>>();
        Register<FielderTouchOrderFilter, FielderTouchOrderExpressionConverter>();
        Register<PreviousFielderFilter, PreviousFielderExpressionConverter<PreviousFielderFilter>>();
        Register<NextFielderFilter, NextFielderExpressionConverter<NextFielderFilter>>();
        Register<StartBaserunnerLocationFilter, StartBaserunnerLocationExpressionConverter>();
        Register<EndBaserunnerLocationFilter, EndBaserunnerLocationExpressionConverter>();
        Register<BipHardnessFilter, BipHardnessExpressionConverter>();
        Register<FielderThrowToBaseFilter, FielderThrowToBaseExpressionConverter>();
        Register<GameTypeFilter, GameTypeExpressionConverter>();
        Register<LabelsFilter, LabelsExpressionConverter>();
        Register<FielderFieldingTypeFilter, FielderFieldingTypeExpressionConverter>();
        Register<ConferenceFilter, ConferenceExpressionConverter>();
        Register<DivisionFilter, DivisionExpressionConverter>();

        // Each line from here on pairs a filter type with its converter. Because keys are exact
        // runtime types, a subclass of any of these filters needs its own registration.
        Register<PitcherPitchDeliveryFilter, PitcherPitchDeliveryExpressionConverter>();
        Register<PitcherMoundPositionFilter, PitcherMoundPositionExpressionConverter>();
        Register<PitcherLegKickFilter, PitcherLegKickExpressionConverter>();
        Register<PitcherArmReleaseAngleFilter, PitcherArmReleaseAngleExpressionConverter>();
        
        Register<BatterHandsFilter, BatterHandsExpressionConverter>();
        Register<BatterStrideFilter, BatterStrideExpressionConverter>();
        Register<BatterLegKickFilter, BatterLegKickExpressionConverter>();
        Register<BatterSwingTypeFilter, BatterSwingTypeExpressionConverter>();
        
        Register<CatcherBlocksFilter, CatcherBlocksExpressionConverter>();
        Register<CatcherThrowsFilter, CatcherThrowsExpressionConverter>();

        Register<GameStartDateFilter, GameStartDateExpressionConverter>();
        Register<GameEndDateFilter, GameEndDateExpressionConverter>();
        Register<PreviousGamesFilter, PreviousGamesExpressionConverter>();
        Register<PreviousAtBatsFilter, PreviousAtBatsExpressionConverter>();
        Register<GameDayOfTheWeekFilter, GameDayOfTheWeekExpressionConverter>();
        
        // CatcherPopTimeExpressionConverter derives from RangeFilterExpressionConverter and only
        // supplies its keyword and the millisecond formatting of each bound.
        Register<CatcherPopTimeFilter, CatcherPopTimeExpressionConverter>();
        Register<BatterExitVelocityFilter, BatterExitVelocityExpressionConverter>();
        Register<PitchTypeSpinRateFilter, PitchTypeSpinRateExpressionConverter>();
        Register<PitchTypeExtensionFeetFilter, PitchTypeExtensionFeetExpressionConverter>();
        Register<PitchTypeTiltFilter, PitchTypeTiltExpressionConverter>();
        Register<PitchTypeEffectiveVelocityFilter, PitchTypeEffectiveVelocityExpressionConverter>();
        Register<BatterLaunchAngleFilter, BatterLaunchAngleExpressionConverter>();
        Register<PitchTypeHorizontalBreakFilter, PitchTypeHorizontalBreakExpressionConverter>();
        
        Register<PitchTypeVerticalBreakFilter, PitchTypeVerticalBreakExpressionConverter>();
        Register<PitchTypeInducedVerticalBreakFilter, PitchTypeInducedVerticalBreakExpressionConverter>();
        Register<PitchTypeVerticalReleaseAngleFilter, PitchTypeVerticalReleaseAngleExpressionConverter>();
        Register<PitchTypeHorizontalReleaseAngleFilter, PitchTypeHorizontalReleaseAngleExpressionConverter>();
        Register<PitchTypeSpinAxisFilter, PitchTypeSpinAxisExpressionConverter>();
        Register<PitchTypeVerticalApproachAngleFilter, PitchTypeVerticalApproachAngleExpressionConverter>();
        Register<PitchTypeHorizontalApproachAngleFilter, PitchTypeHorizontalApproachAngleExpressionConverter>();
        Register<PitchTypeReleaseHeightFilter, PitchTypeReleaseHeightExpressionConverter>();
        Register<PitchTypeReleaseSideFilter, PitchTypeReleaseSideExpressionConverter>();
        Register<PitchTypeHomePlateSpeedFilter, PitchTypeHomePlateSpeedExpressionConverter>();
        Register<PitchTypeTimeToHomePlateFilter, PitchTypeTimeToHomePlateExpressionConverter>();

        Register<BatterDirectionFilter, BatterDirectionExpressionConverter>();
        Register<BatterHitSpinRateFilter, BatterHitSpinRateExpressionConverter>();
        Register<BatterBearingFilter, BatterBearingExpressionConverter>();
        Register<BatterEstimatedHitDistanceFilter, BatterEstimatedHitDistanceExpressionConverter>();
        Register<BatterLastTrackedDistanceFilter, BatterLastTrackedDistanceExpressionConverter>();
        Register<BatterHangTimeFilter, BatterHangTimeExpressionConverter>();

        Register<PracticeTypeFilter, PracticeTypeExpressionConverter>();
        Register<BatterSwingResultFilter, BatterSwingResultExpressionConverter>();
        Register<PitchExecutionFilter, PitchExecutionExpressionConverter>();
        Register<IntendedPitchZoneFilter, IntendedPitchZoneExpressionConverter>();
    }
}
