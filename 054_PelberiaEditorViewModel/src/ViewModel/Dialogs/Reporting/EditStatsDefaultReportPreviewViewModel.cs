/*
 * Previews an edit-statistics report. It is rebuilt through the report data provider when the
 * selected-clips flag, the composite flag or, for composite reports, the title changes. Rebuilds
 * may overlap, and a version counter ensures only the newest one replaces the composer and
 * renderer preview and clears IsBusy. The title follows the composer until the user types one;
 * after that the typed title is sent to the provider.
 */
using Pelberia.Client.Reporting.ViewModels;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;
using Pelberia.Client;
using Pelberia.Client.Reporting;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Client.Reporting.Rendering;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Services.Reporting;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Reporting;

public class EditStatsDefaultReportPreviewViewModel : ReportPreviewViewModel
{
    private readonly PrintEditEventArgs _printData;
    private readonly IReportDataProvider<PrintEditEventArgs> _reportDataProvider;
    private bool _useSelectedClipsOnly;
    private bool _isComposite;
    private string _title;
    private string? _lastTitleUsed;
    private bool _isTitleDirty;
    /// <summary>
    /// Incremented by each rebuild. Only the rebuild holding the latest number applies its result
    /// or clears IsBusy.
    /// </summary>
    private int _updateVersion;

    public bool UseSelectedClipsOnly
    {
        get => _useSelectedClipsOnly;
        set
        {
            this.RaiseAndSetIfChanged(ref _useSelectedClipsOnly, value);
            // Starts a rebuild on the thread pool without awaiting it, even when the value did not
            // change.
            Task.Run(UpdateReportData);
        }
    }

    public bool IsComposite
    {
        get => _isComposite;
        set
        {
            this.RaiseAndSetIfChanged(ref _isComposite, value);
            Task.Run(UpdateReportData);
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            this.RaiseAndSetIfChanged(ref _title, value);
            // Any assignment through this setter marks the title as user-chosen, even if the value
            // is the same.
            _isTitleDirty = true;
        }
    }

    public bool HasSelection { get; }

    public bool HasMultipleEdits { get; }

    public EditStatsDefaultReportPreviewViewModel(IReportComposerBase reportComposer, PrintEditEventArgs printData,
        IReportDataProvider<PrintEditEventArgs> reportDataProvider) : base(reportComposer)
    {
        _printData = printData;
        _reportDataProvider = reportDataProvider;

        // True when at least one edit has a selected tag; null tag lists count as having none.
        HasSelection = _printData.Edits.Any(e => e.SelectedTags?.Any() == true);
        HasMultipleEdits = printData.Edits.Count() > 1;

        // The constructor starts no rebuild itself. The initial Title is not skipped, so it
        // reaches TryUpdateTitle after the one-second throttle and is dropped unless the report is
        // composite and the title differs.
        this.WhenAnyValue(t => t.Title)
            .Throttle(TimeSpan.FromSeconds(1))
            .SubscribeAsync(TryUpdateTitle)
            .DisposeWith(Subscriptions);
    }


    private async Task TryUpdateTitle(string? newTitle)
    {
        if (!IsComposite || _lastTitleUsed == newTitle)
        {
            return;
        }

        await UpdateReportData();
    }

    internal async Task UpdateReportData()
    {
        if (_reportDataProvider == null)
        {
            return;
        }

        IsBusy = true;
        var version = Interlocked.Increment(ref _updateVersion);

        try
        {
            // The selected-clips and composite flags are read at call time, so the latest values are
            // used even when several rebuilds overlap; only the newest rebuild is applied.
            var reportComposer =
                await _reportDataProvider.GetReport(_printData, UseSelectedClipsOnly, IsComposite, _isTitleDirty ? Title : null, SelectedPaperLayout);
            if (version != Volatile.Read(ref _updateVersion))
            {
                return;
            }

            ReportComposer = reportComposer;

            _lastTitleUsed = Title;

            // Copies the composer title into the field directly, so the dirty flag stays clear.
            if (!_isTitleDirty)
            {
                _lastTitleUsed = ReportComposer.Title;

                this.RaiseAndSetIfChanged(ref _title, ReportComposer.Title);
            }
            ReportRendererPreview = new ReportRendererPreview(ReportComposer);
            Refresh();
        }
        finally
        {
            // A superseded rebuild leaves IsBusy alone so the newer one can clear it. This also
            // holds when the provider throws.
            if (version == Volatile.Read(ref _updateVersion))
            {
                IsBusy = false;
            }
        }
    }
}
