/*
 * Keeps the advanced tagging screen's customer tags cached for whoever is logged in, and turns PDF
 * export requests into a print modal. The constructor wires every subscription and ties each one
 * to this view model's lifetime. A login with a non-null user starts LoadCustomerTags, and a
 * logout cancels it. Both paths share one cancellation source, so a new load always cancels the
 * previous one first. SaveToPdf requests pass only while appstate.IsPclaActive() holds. They are
 * then built from the current rows and column order of TagReports.
 */
using System.Reactive.Linq;
using TelvaRia.Model.Extensions;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.ViewModels.ReportGrid;
using TelvaRia.Core.ViewModels.Printing;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.Services.Modals;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model.Services;
using Pelberia.Common.ViewModels;

namespace TelvaRia.Core.ViewModels;

/// <summary>
/// Marked as cached with disposal disallowed, so the same instance and its subscriptions are meant
/// to outlive navigation away from it.
/// </summary>
[CacheableViewModel(IsCached = true, AllowDispose = false)]
public class AdvancedTaggingMainViewModel : RoutableViewModelBase, IAdvancedTaggingMainViewModel
{
    private readonly IAppModalsService _modalsService;
    private readonly IAuthenticationService _authenticationService;
    private readonly ITagsCache _tagsCache;
    /// <summary>
    /// Non-null only while a customer tag load is in flight; LoadCustomerTags creates it and clears
    /// it, and CancelCustomerTagsLoad also clears it.
    /// </summary>
    private CancellationTokenSource? _tagsLoadCancellationSource;

    public AdvancedTaggingMainViewModel(IFiltersViewModelFactory filtersViewModelFactory,
                                        IApplicationStateProvider appstate,
                                        IAuthenticationService authenticationService,
                                        IAppModalsService modalsService,
                                        ITagReportsStateProvider tagReportsStateProvider,
                                        ITagsCache tagsCache)
    {
        _modalsService = modalsService;
        _authenticationService = authenticationService;
        _tagsCache = tagsCache;

        TagReports = filtersViewModelFactory.GetTaggingViewModel();
        // Ties the tagging child's lifetime to this view model, so it is disposed together with
        // these subscriptions.
        TagReports.DisposeWith(this);

        // Logged-in notifications carrying a null user are dropped, because LoadCustomerTags reads
        // the current user's TeamId.
        authenticationService.LoggedIn
                             .Where(u => u is not null)
                             .SubscribeSequentialAsync(_ => LoadCustomerTags())
                             .DisposeWith(this);

        authenticationService.LoggedOut.Subscribe(_ => CancelCustomerTagsLoad(), true)
                             .DisposeWith(this);

        tagReportsStateProvider.SaveToPdf
                               .AsObservable(this, false)
                               .Where(_ => appstate.IsPclaActive())
                               .SafeSubscribeAsync(_ => OnSaveToPdf())
                               .DisposeWith(this);
    }

    public TaggingViewModel TagReports { get; }

    private async Task OnSaveToPdf()
    {
        // Only rows of type TagReportLineViewModel reach the PDF; any other row kinds in
        // ReportRows are skipped by OfType.
        var args = new TagReportPdfArgs
        {
            ReportRows = TagReports.ReportRows.OfType<TagReportLineViewModel>().ToArray(),
            OrderedColumnKeys = TagReports.OrderedColumnKeys
        };

        await _modalsService.OpenPrintTagReportToPdf(args);
    }

    private async Task LoadCustomerTags()
    {
        try
        {
            // Cancels any load still running before starting a new one, so two logins in a row
            // never run two cache fills on one source.
            CancelCustomerTagsLoad();

            _tagsLoadCancellationSource = new CancellationTokenSource();

            await _tagsCache.EnsureCustomerTagsCached(GetType(), _authenticationService.CurrentUser.TeamId, _tagsLoadCancellationSource.Token);
        }
        catch (OperationCanceledException) { }
        finally
        {
            // Runs on success, cancellation or failure, so the field never keeps a finished
            // source.
            _tagsLoadCancellationSource?.Dispose();
            _tagsLoadCancellationSource = null;
        }
    }

    private void CancelCustomerTagsLoad()
    {
        // Each step uses ?. so calling this when no load is running does nothing.
        _tagsLoadCancellationSource?.Cancel();
        _tagsLoadCancellationSource?.Dispose();
        _tagsLoadCancellationSource = null;
    }
}
