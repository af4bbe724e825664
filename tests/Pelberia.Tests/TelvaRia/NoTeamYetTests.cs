/*
 * Builds a report set, a period-time tag, a compare legend, a shots cache, a filtering broker, a
 * filtration summary and the multigame view model over one fresh bus, before any team or filter
 * set is published. While they are built, ReactiveUI's unhandled exceptions are routed into a
 * list, so errors raised inside observable pipelines reach the assertion. Fakes come from Make,
 * some with an answer function.
 */
using System.Reactive;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Pelberia.Common;
using Pelberia.Common.ViewModels;
using ReactiveUI;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Messaging;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels.Tags.PeriodTime;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Data.Services.HeatMap;
using TelvaRia.Model.Services;
using TelvaRia.Model.Services.DataGrid;
using TelvaRia.App.Services.DataGrid;
using TelvaRia.Data.Services.Performance;
using Pelberia.Controls.HeatMap.Contracts;

using static Pelberia.Tests.TelvaRia.SavedStatesTests;

namespace Pelberia.Tests.TelvaRia;

public class NoTeamYetTests
{
    // Right after sign-in no team has been picked and no filter set published: the bus replays a
    // null team filter. The tagging report set, a team-sourced tag, the compare legend and the
    // multigame page with its broker, shots cache and filtration summary then raise no error.
    [AvaloniaFact]
    public async Task Views_opened_before_any_team_is_picked_raise_no_error()
    {
        var errors = new List<Exception>();
        var handler = RxApp.DefaultExceptionHandler;
        // This handler is process-wide. The finally block puts the previous one back, even when
        // construction or an assertion throws.
        RxApp.DefaultExceptionHandler = Observer.Create<Exception>(errors.Add);
        try
        {
            var bus = new MessageBus();
            var applied = new MessageBusAppliedFiltersStateProvider(bus);
            var reports = new MessageBusTagReportsStateProvider(bus);
            var appState = new ApplicationStateProvider(bus);

            var set = new ReportsSetViewModel(Make<IReportsSetServicesFacade>(), new DataCollectionViewBuilderFactory(), applied, reports,
                Make<ITaggingViewModelFactory>(), Make<IPerformanceCounterFactory>(), Make<IMessageBoxService>(), "key", "name");
            // For the filters factory, generic methods return a new instance of their first type
            // argument, so a call with type argument T gives new T(). Every other method returns
            // null.
            var tag = new PeriodTimeTagViewModel(appState, applied, Make<IDataFiltersFactory>((m, _) => m.IsGenericMethod ? Activator.CreateInstance(m.GetGenericArguments()[0]) : null), Make<ITagsStateProvider>(), Make<IFilterFacetsServiceFactory>());
            // Awaited so that the tag's navigation work against the empty bus finishes before
            // errors are checked.
            await tag.OnNavigatedTo();
            // Only construction is exercised; the objects are discarded.
            _ = new CompareLegendViewModel(applied);
            _ = new MultigameShotsCache(applied, reports);
            var broker = new ComponentAwareFilteringMessageBroker(appState, applied, reports, Make<IAuthenticationService>());
            var summary = new FiltrationSummaryViewModel(reports, applied);
            // The broker factory fake always hands back the broker built above. The filters
            // factory fake returns the summary only for GetFiltrationSummaryViewModel and null for
            // anything else.
            var multigame = new MultigameViewModel(applied, appState, reports, Make<IFilterFacetsServiceFactory>(),
                Make<IComponentAwareMessageBrokerFactory>((_, _) => broker), Make<IMultiGameShotsLoader>(),
                Make<IFiltersViewModelFactory>((m, _) => m.Name == nameof(IFiltersViewModelFactory.GetFiltrationSummaryViewModel) ? summary : null),
                new GlobalProgressStateProvider(bus), Make<IMultigameViewModelsFactory>(), Make<ILinksNavigator>());
            // After Init with a fake heat map host, RunJobs drains the dispatcher work queued so
            // far, so errors raised there are counted.
            multigame.Init(Make<IMGHeatMapHost>());
            Dispatcher.UIThread.RunJobs();

            // Any exception that reached the swapped handler during the steps above fails here.
            Assert.Empty(errors);
        }
        finally
        {
            RxApp.DefaultExceptionHandler = handler;
        }
    }
}
