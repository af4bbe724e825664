/*
 * Fills the app container with everything the filters panel and the tag query builder resolve, in
 * one extension method run in stages. A reflection scan first registers the model's data filter
 * types, then shared value providers, a facets factory and the team selection provider are added.
 * Four builders then take chains of type pairs or triples: the panel's filter view models with
 * their views, the tag view models, the play type tags and the defense half-court tags. Each chain
 * line names its facets service and data filter, while a new data filter type in the scanned
 * namespaces is picked up by the scan.
 */
using TelvaRia.App.Views.Filters;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Filters.AssistedBy;
using TelvaRia.Core.ViewModels.Filters.BallHandlers;
using TelvaRia.Core.ViewModels.Filters.DefenseHalfCourt;
using TelvaRia.Core.ViewModels.Filters.DerivedFromAfterPass;
using TelvaRia.Core.ViewModels.Filters.Games;
using TelvaRia.Core.ViewModels.Filters.Lineup;
using TelvaRia.Core.ViewModels.Filters.Opponents;
using TelvaRia.Core.ViewModels.Filters.OutOfBounds;
using TelvaRia.Core.ViewModels.Filters.PeriodTime;
using TelvaRia.Core.ViewModels.Filters.Players;
using TelvaRia.Core.ViewModels.Filters.PlayTypesDriveDirections;
using TelvaRia.Core.ViewModels.Filters.Possession;
using TelvaRia.Core.ViewModels.Filters.PrimaryDefenders;
using TelvaRia.Core.ViewModels.Filters.ShotDistances;
using TelvaRia.Core.ViewModels.Filters.ShotResults;
using TelvaRia.Core.ViewModels.Filters.ShotTypes;
using TelvaRia.Core.ViewModels.Filters.Spread;
using TelvaRia.Core.ViewModels.Filters.TagAuthors;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Core.ViewModels.Tags.BallHandlers;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Core.ViewModels.Tags.DefenseHalfCourt;
using TelvaRia.Core.ViewModels.Tags.Games;
using TelvaRia.Core.ViewModels.Tags.Lineup;
using TelvaRia.Core.ViewModels.Tags.OutOfBounds;
using TelvaRia.Core.ViewModels.Tags.PeriodTime;
using TelvaRia.Core.ViewModels.Tags.PlayTypes;
using TelvaRia.Core.ViewModels.Tags.PrimaryDefenders;
using TelvaRia.Core.ViewModels.Tags.ShotDistances;
using TelvaRia.Core.ViewModels.Tags.ShotResults;
using TelvaRia.Core.ViewModels.Tags.ShotTypes;
using TelvaRia.Core.ViewModels.Tags.Spread;
using TelvaRia.Data.Services;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Data.Services.Facets.DefenseHalfCourt;
using TelvaRia.Data.Services.Facets.PlayTypes;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.AssistedBy;
using TelvaRia.Model.DataFilters.BallHandlers;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.DataFilters.DerivedFromAfterPass;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Lineup;
using TelvaRia.Model.DataFilters.Opponents;
using TelvaRia.Model.DataFilters.OutOfBounds;
using TelvaRia.Model.DataFilters.PeriodTime;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;
using TelvaRia.Model.DataFilters.PrimaryDefenders;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model.DataFilters.ShotTypes;
using TelvaRia.Model.DataFilters.Spread;
using TelvaRia.Model.DataFilters.TagAuthors;
using TelvaRia.Model.Services;

namespace TelvaRia.App.Utilities
{
    /// <summary>
    /// The data filters of the filters panel and the tags of the tag query builder: their view
    /// models (one each for the container's life, in the order the panel lists them), views, data
    /// filters and the facet services that fill them, keyed by the filter's registration key.
    /// </summary>
    public static class FilterRegistrationExtension
    {
        /// <summary>
        /// Returns the same container so the call can be chained with other registrations.
        /// </summary>
        public static AppContainer RegisterFilters(this AppContainer container)
        {
            // Each filter view model and tag gets a data filter of its own from the data filters
            // factory, which resolves the filter's type: every data filter of the model is
            // registered as itself, one new instance a resolve.
            foreach (var filterType in typeof(IDataFilter).Assembly.GetTypes().Where(t =>
                         t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(IDataFilter).IsAssignableFrom(t) &&
                         t.Namespace?.StartsWith("TelvaRia.Model.DataFilters", StringComparison.Ordinal) == true &&
                         t.GetConstructor(Type.EmptyTypes) is not null))
            {
                // A type is taken only when it is a concrete class implementing IDataFilter with
                // no open generic parameters, lives in the same assembly as IDataFilter, sits in
                // TelvaRia.Model.DataFilters or any namespace whose name starts with it (the
                // comparison is ordinal, so case counts), and has a public parameterless
                // constructor; a filter with only parameterized constructors is skipped.
                container.Container.Register(filterType);
            }

            // The two value providers and the simple values facets factory are singletons shared
            // by every facets service built from them. IPlayTypeFacetsService is registered with a
            // FiltrationPlayType argument: each resolve with a play type builds a new
            // PlayTypeFacetsService over the shared play type values provider. The team selection
            // provider is the first TeamFilterViewModel in the ordered filter collection
            // registered below; First throws InvalidOperationException if that collection holds
            // none, so the team filter line below must stay.
            container
                .RegisterSingleton<ISimpleValuesDataProvider, SimpleValuesDataProvider>()
                .RegisterSingleton<IPlayTypeValuesDataProvider, PlayTypeValuesDataProvider>()
                .RegisterSingleton<SimpleValuesFacetsServiceFactory>()
                .RegisterService<IPlayTypeFacetsService, FiltrationPlayType>((c, playType) =>
                    new PlayTypeFacetsService(c.GetInstance<IPlayTypeValuesDataProvider>(), playType))
                .RegisterSingleton<ITeamFilterSelectionProvider>(c =>
                    c.GetInstance<IEnumerable<IFilterViewModel<IDataFilter>>>().OfType<TeamFilterViewModel>().First());

            // The order of the AddViewFor calls is the order the panel lists the filters, with the
            // team filter first. The four-type form names the facets service and data filter a
            // filter view model gets; the two-type form, used for team, shot results, shot types,
            // out of bounds and possession, names none. Spread is given PlaceholderFacetsService.
            new OrderedRegistrationBuilder<IFilterViewModel<IDataFilter>>(container)
                .AddViewFor<TeamFilterViewModel, TeamFilterView>()
                .AddViewFor<GamesFilterViewModel, GamesFilterView, GamesFacetsService, GamesFilter>()
                .AddViewFor<OpponentsFilterViewModel, OpponentsFilterView, OpponentsFacetsService, OpponentsFilter>()
                .AddViewFor<PlayersFilterViewModel, PlayersFilterView, PlayersFacetsService, PlayersFilter>()
                .AddViewFor<OffensiveLineupFilterViewModel, OffensiveLineupFilterView, OffensiveLineupFacetsService, OffensiveLineupFilter>()
                .AddViewFor<DefensiveLineupFilterViewModel, DefensiveLineupFilterView, DefensiveLineupFacetsService, DefensiveLineupFilter>()
                .AddViewFor<BallHandlersFilterViewModel, BallHandlersFilterView, BallHandlersFacetsService, BallHandlersFilter>()
                .AddViewFor<PrimaryDefendersFilterViewModel, PrimaryDefendersFilterView, PrimaryDefendersFacetsService, PrimaryDefendersFilter>()
                .AddViewFor<AssistedByFilterViewModel, AssistedByFilterView, AssistedByFacetsService, AssistedByFilter>()
                .AddViewFor<PeriodTimeFilterViewModel, PeriodTimeFilterView, PeriodTimeFacetsService, PeriodTimeFilter>()
                .AddViewFor<ShotResultsFilterViewModel, ShotResultsFilterView>()
                .AddViewFor<ShotTypesFilterViewModel, ShotTypesFilterView>()
                .AddViewFor<ShotDistancesFilterViewModel, ShotDistancesFilterView, ShotDistancesFacetsService, ShotDistancesFilter>()
                .AddViewFor<SpreadFilterViewModel, SpreadFilterView, PlaceholderFacetsService, SpreadFilter>()
                .AddViewFor<OutOfBoundsTypesFilterViewModel, OutOfBoundsTypesFilterView>()
                .AddViewFor<DerivedFromAfterPassFilterViewModel, DerivedFromAfterPassFilterView, DerivedFromAfterPassFacetsService, DerivedFromAfterPassFilter>()
                .AddViewFor<PlayTypesDriveDirectionsFilterViewModel, PlayTypesDriveDirectionsFilterView, PlayTypesDriveDirectionsFacetsService, PlayTypesDriveDirectionsFilter>()
                .AddViewFor<DefenseHalfCourtFilterViewModel, DefenseHalfCourtFilterView, DefenseHalfCourtFacetsService, DefenseHalfCourtFilter>()
                .AddViewFor<PossessionFilterViewModel, PossessionFilterView>()
                .AddViewFor<TagAuthorsFilterViewModel, TagAuthorsFilterView, TagAuthorsFacetsService, TagAuthorsFilter>()
                .RegisterViews();

            // A local function rather than a captured instance: each call resolves the simple
            // values facets factory, registered above as a singleton, and since it is called only
            // inside the lambdas passed to the builders below, the resolve happens only when a
            // builder invokes one of those lambdas.
            SimpleValuesFacetsServiceFactory SimpleValues() => container.GetInstance<SimpleValuesFacetsServiceFactory>();

            // Tag view models come in three forms: with a facets service type and data filter,
            // with a data filter and a lambda that takes its facets service from the simple values
            // factory, or alone (the selection tags and the expression builder). The shot
            // distances tag is paired with BespokeShotDistancesFilter, while the panel's shot
            // distances filter uses ShotDistancesFilter.
            new TagsRegistrationBuilder(container)
                .AddViewModel<OffensiveLineupTagViewModel, OffensiveLineupFacetsService, OffensiveLineupFilter>()
                .AddViewModel<DefensiveLineupTagViewModel, DefensiveLineupFacetsService, DefensiveLineupFilter>()
                .AddViewModel<BallHandlersTagViewModel, BallHandlersFacetsService, BallHandlersFilter>()
                .AddViewModel<ShotResultsTagViewModel, ShotResultsFilter>(() => SimpleValues().GetShotResultsFacetsService())
                .AddViewModel<ShotDistancesTagViewModel, BespokeShotDistancesFilter>(() => SimpleValues().GetShotDistancesFacetsService())
                .AddViewModel<ShotTypesTagViewModel, ShotTypesFilter>(() => SimpleValues().GetShotTypesFacetsService())
                .AddViewModel<GamesTagViewModel, GamesFacetsService, GamesFilter>()
                .AddViewModel<PrimaryDefendersTagViewModel, PrimaryDefendersFacetsService, PrimaryDefendersFilter>()
                .AddViewModel<PeriodTimeTagViewModel, PeriodTimeFacetsService, PeriodTimeFilter>()
                .AddViewModel<SpreadTagViewModel, PlaceholderFacetsService, SpreadFilter>()
                .AddViewModel<OutOfBoundsTypesTagViewModel, OutOfBoundsTypesFilter>(() => SimpleValues().GetOutOfBoundsTypesFacetsService())
                .AddViewModel<PlayTypesSelectionTagViewModel>()
                .AddViewModel<DefenseHalfCourtSelectionTagViewModel>()
                .AddViewModel<CustomerTagsSelectionViewModel>()
                .AddViewModel<PelberiaTagsSelectionViewModel>()
                .AddViewModel<ExpressionBuilderViewModel>()
                .Register();

            // Each AddViewModel line pairs a data filter with a tag view type and, for single play
            // types, the FiltrationPlayType its facets service is built for. The three group lines
            // (Iso, PAndR ball handler, post up) name a group facets service instead and take no
            // play type; each is followed by AddFacetsService lines for derived offense and single
            // covered play types, which get facets services but no tag view of their own. The
            // whole set is registered under IPlayTypeTagsViewModel<IDataFilter>.
            new PlayTypeTagsRegistrationBuilder(container)
                .AddViewModel<CutFilter>(TagViewType.PlayTypeCut, FiltrationPlayType.Cut)
                .AddViewModel<HandOffFilter>(TagViewType.PlayTypeHandOff, FiltrationPlayType.HandOff)
                .AddViewModel<IsoGroupFilter, IsoGroupFacetsService>(TagViewType.PlayTypeIso)
                .AddFacetsService<IsoDerivedOffenseFilter>(FiltrationPlayType.ISODerivedOffense)
                .AddFacetsService<IsoSingleCoveredFilter>(FiltrationPlayType.ISOSingleCovered)
                .AddViewModel<IsoDefenseCommitsFilter>(TagViewType.PlayTypeIsoDefenseCommits, FiltrationPlayType.ISODefenseCommits)
                .AddViewModel<OffScreenFilter>(TagViewType.PlayTypeOffScreen, FiltrationPlayType.OffScreen)
                .AddViewModel<PAndRBallHandlerGroupFilter, PAndRBallHandlerGroupFacetsService>(TagViewType.PlayTypePAndRBallHandler)
                .AddFacetsService<PAndRBallHandlerDerivedOffenseFilter>(FiltrationPlayType.PandRBallHandlerDerivedOffense)
                .AddFacetsService<PAndRBallHandlerSingleCoveredFilter>(FiltrationPlayType.PandRBallHandlerSingleCovered)
                .AddViewModel<PAndRRollManFilter>(TagViewType.PlayTypePAndRRollMan, FiltrationPlayType.PandRRollMan)
                .AddViewModel<PostUpGroupFilter, PostUpGroupFacetsService>(TagViewType.PlayTypePostUp)
                .AddFacetsService<PostUpDerivedOffenseFilter>(FiltrationPlayType.PostUpDerivedOffense)
                .AddFacetsService<PostUpSingleCoveredFilter>(FiltrationPlayType.PostUpSingleCovered)
                .AddViewModel<SpotUpFilter>(TagViewType.PlayTypeSpotUp, FiltrationPlayType.SpotUp)
                .AddViewModel<OffensiveReboundFilter>(TagViewType.PlayTypeOffensiveRebound, FiltrationPlayType.OffensiveRebound)
                .AddViewModel<TransitionFilter>(TagViewType.PlayTypeTransition, FiltrationPlayType.Transition)
                .AddViewModel<HalfCourtFilter>(TagViewType.PlayTypeHalfCourt, FiltrationPlayType.HalfCourt)
                .AddViewModel<MiscellaneousFilter>(TagViewType.PlayTypeMiscellaneous, FiltrationPlayType.Miscellaneous)
                .Register<IPlayTypeTagsViewModel<IDataFilter>>();

            // The two defense half-court tags take their facets services from the simple values
            // factory and are registered under IDefenseHalfCourtTagsViewModel<IDataFilter>.
            new DefenseHalfCourtTagsRegistrationBuilder(container)
                .AddViewModel<DefenseFilter>(TagViewType.DefenseHalfCourtDefense, () => SimpleValues().GetDefenseFacetsService())
                .AddViewModel<DoubleTrapFilter>(TagViewType.DefenseHalfCourtDoubleTrap, () => SimpleValues().GetDoubleTrapFacetsService())
                .Register<IDefenseHalfCourtTagsViewModel<IDataFilter>>();

            return container;
        }
    }
}
