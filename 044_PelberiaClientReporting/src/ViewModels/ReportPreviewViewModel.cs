/*
 * Keeps an on-screen preview of a composed report in step with the chosen paper size and
 * orientation. The constructor lists the offered sizes and layouts, starts with the first size and
 * the composer's own orientation, and renders once. Refresh writes those choices into the shared
 * composer before the renderer turns it into page images. The images replace the contents of
 * StreamContainers, which the view presents.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using QuestPDF.Helpers;
using ReactiveUI;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Client.Reporting.Rendering;

namespace Pelberia.Client.Reporting.ViewModels;

/// <summary>
/// A paper size offered by the preview, shown by its name.
/// </summary>
public sealed record PaperSizeOption(string Name, PageSize Size)
{
    public override string ToString() => Name;
}

/// <summary>
/// Preview of a composed report: the rendered pages, the paper size and the page layout. A new
/// paper size re-renders the same report; a new layout goes to OnSelectedPaperLayoutChanged,
/// which re-renders unless a derived preview rebuilds the report for it.
/// </summary>
public class ReportPreviewViewModel : ReactiveObject, IDisposable
{
    private IReportComposerBase _reportComposer;
    private ReportRendererPreview _reportRendererPreview;
    private PaperSizeOption? _selectedPaperSize;
    private PaperLayout _selectedPaperLayout;
    private bool _isBusy;

    public ReportPreviewViewModel(IReportComposerBase reportComposer)
    {
        // The first entry is the size selected at start, so the order of this list sets the
        // default.
        PaperSizes =
        [
            new PaperSizeOption("A4", PageSizes.A4),
            new PaperSizeOption("Letter", PageSizes.Letter),
            new PaperSizeOption("Legal", PageSizes.Legal),
            new PaperSizeOption("A3", PageSizes.A3),
            new PaperSizeOption("A5", PageSizes.A5)
        ];
        LayoutTypes = [PaperLayout.Portrait, PaperLayout.Landscape];

        _reportComposer = reportComposer;
        _selectedPaperSize = PaperSizes[0];
        // A null composer starts in portrait. Refresh then returns early, so StreamContainers
        // stays empty.
        _selectedPaperLayout = reportComposer?.IsLandscape == true ? PaperLayout.Landscape : PaperLayout.Portrait;
        // The renderer holds this same composer, so the PaperSize and IsLandscape values that
        // Refresh writes reach Render.
        _reportRendererPreview = new ReportRendererPreview(reportComposer);
        Refresh();
    }

    protected CompositeDisposable Subscriptions { get; } = new();

    public ObservableCollection<StreamContainer> StreamContainers { get; } = [];

    public IReadOnlyList<PaperSizeOption> PaperSizes { get; }

    public IReadOnlyList<PaperLayout> LayoutTypes { get; }

    public string? Description { get; set; }

    public bool IsBusy
    {
        get => _isBusy;
        set => this.RaiseAndSetIfChanged(ref _isBusy, value);
    }

    /// <summary>
    /// Setting a new composer neither rebuilds ReportRendererPreview nor calls Refresh. Callers
    /// replace the renderer too and then call Refresh.
    /// </summary>
    public IReportComposerBase ReportComposer
    {
        get => _reportComposer;
        set => this.RaiseAndSetIfChanged(ref _reportComposer, value);
    }

    public ReportRendererPreview ReportRendererPreview
    {
        get => _reportRendererPreview;
        set => this.RaiseAndSetIfChanged(ref _reportRendererPreview, value);
    }

    public PaperSizeOption? SelectedPaperSize
    {
        get => _selectedPaperSize;
        set
        {
            // A null value, such as a cleared selection, or the same size again is ignored, so no
            // render runs for it.
            if (value is null || Equals(_selectedPaperSize, value))
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _selectedPaperSize, value);
            Refresh();
        }
    }

    public PaperLayout SelectedPaperLayout
    {
        get => _selectedPaperLayout;
        set
        {
            if (_selectedPaperLayout == value)
            {
                return;
            }

            this.RaiseAndSetIfChanged(ref _selectedPaperLayout, value);
            OnSelectedPaperLayoutChanged(value);
        }
    }

    /// <summary>
    /// Derived previews override this to rebuild the report for the new orientation instead of only
    /// rendering it again.
    /// </summary>
    protected virtual void OnSelectedPaperLayoutChanged(PaperLayout layout)
    {
        Refresh();
    }

    /// <summary>
    /// Applies the chosen paper size and layout to the report and renders its pages again.
    /// </summary>
    public void Refresh()
    {
        var composer = ReportComposer;
        if (composer is null || ReportRendererPreview is null)
        {
            return;
        }

        if (SelectedPaperSize is not null)
        {
            // With no size selected, the composer keeps whatever paper size it already had.
            composer.PaperSize = SelectedPaperSize.Size;
        }

        composer.IsLandscape = SelectedPaperLayout == PaperLayout.Landscape;

        // The pages are rendered before the list is cleared, so if Render throws, the previous
        // pages stay on screen.
        var pages = ReportRendererPreview.Render();
        StreamContainers.Clear();
        foreach (var page in pages)
        {
            StreamContainers.Add(page);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Derived classes add their own subscriptions to this collection so that they end when
            // the view model is disposed.
            Subscriptions.Dispose();
        }
    }
}
