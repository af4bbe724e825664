/*
 * Previews a report built from custom drawing print data. The report is rebuilt when the composite
 * flag, zone display, paper layout or, for composite reports, the title changes. Each rebuild asks
 * the report data provider for a new composer. If no newer rebuild began in the meantime, it swaps
 * in that composer and a new renderer preview. The title follows the composer until the user edits
 * it; after that the edited title is sent to the provider.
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

public class CustomDrawingReportPreviewViewModel : ReportPreviewViewModel
{
    private readonly PrintCustomDrawingEventArgs _printData;
    private readonly IReportDataProvider<PrintCustomDrawingEventArgs> _reportDataProvider;
    private string? _lastTitleUsed;
    /// <summary>
    /// Incremented by each rebuild. A rebuild whose number is no longer the latest throws its
    /// result away.
    /// </summary>
    private int _reportVersion;
    /// <summary>
    /// Set by any assignment through Title. Once set, the composer's title is no longer copied
    /// back.
    /// </summary>
    private bool _isTitleDirty;

    private bool _isComposite;
    private string _title;

    public bool IsComposite
    {
        get => _isComposite;
        set
        {
            this.RaiseAndSetIfChanged(ref _isComposite, value);
            // Starts a rebuild on the thread pool without awaiting it, even when the value did not
            // change.
            Task.Run(UpdateReportData);
        }
    }

    public string Title
    {
        get => _title;
        set
        {
            this.RaiseAndSetIfChanged(ref _title, value);
            _isTitleDirty = true;
        }
    }

    public bool HasMultipleEdits { get; }

    public bool ShowZones
    {
        get => _printData.ShowZones;
        set
        {
            if (_printData.ShowZones == value)
            {
                return;
            }

            _printData.ShowZones = value;
            this.RaisePropertyChanged();
            Task.Run(UpdateReportData);
        }
    }

    public CustomDrawingReportPreviewViewModel(IReportComposerBase reportComposer, PrintCustomDrawingEventArgs printData,
        IReportDataProvider<PrintCustomDrawingEventArgs> reportDataProvider) : base(reportComposer)
    {
        _printData = printData;
        _reportDataProvider = reportDataProvider;

        // A null ShotCharts gives false, because a lifted comparison with null is false. Two or
        // more charts give true.
        HasMultipleEdits = _printData.ShotCharts?.Length > 1;
        // Going through the setter already starts one rebuild, and the constructor starts another
        // below. Only the rebuild that increments the counter last is applied.
        IsComposite = HasMultipleEdits;

        // Skip(1) drops the initial title. Later edits must settle for one second before
        // TryUpdateTitle runs.
        this.WhenAnyValue(x => x.Title)
            .Skip(1)
            .Throttle(TimeSpan.FromSeconds(1))
            .SubscribeAsync(TryUpdateTitle)
            .DisposeWith(Subscriptions);

        Task.Run(UpdateReportData);
    }

    private async Task TryUpdateTitle(string? newTitle)
    {
        // Title edits trigger nothing for non-composite reports, and an unchanged title causes no
        // rebuild.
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
        var version = Interlocked.Increment(ref _reportVersion);

        var reportComposer = await _reportDataProvider.GetReport(_printData, false, IsComposite, _isTitleDirty ? Title : null, SelectedPaperLayout);
        // A newer rebuild has started, so this one leaves the composer and IsBusy to it.
        if (version != Volatile.Read(ref _reportVersion))
        {
            return;
        }

        ReportComposer = reportComposer;

        // A null composer clears ReportComposer and ends the rebuild without creating a renderer
        // preview.
        if (ReportComposer == null)
        {
            IsBusy = false;
            return;
        }

        _lastTitleUsed = Title;

        if (!_isTitleDirty)
        {
            _lastTitleUsed = ReportComposer.Title;

            // Writes the field directly instead of going through Title, so the dirty flag stays
            // false and the composer title keeps being used.
            this.RaiseAndSetIfChanged(ref _title, ReportComposer.Title);
        }

        ReportRendererPreview = new ReportRendererPreview(ReportComposer);
        Refresh();

        IsBusy = false;
    }

    protected override void OnSelectedPaperLayoutChanged(PaperLayout layout)
    {
        // Not awaited; the rebuild continues in the background.
        UpdateReportData();
    }
}
