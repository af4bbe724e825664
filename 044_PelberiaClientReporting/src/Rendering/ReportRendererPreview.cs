using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuestPDF.Fluent;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Reporting.Generating;

namespace Pelberia.Client.Reporting.Rendering;

/// <summary>
/// Renders a composed report page by page to images for the on-screen preview. The view writes
/// the visible area into Viewport and reads and writes the zoom.
/// </summary>
public class ReportRendererPreview : ReactiveObject
{
    private readonly IReportComposerBase _reportComposer;
    private SKSize _viewport;
    private double _zoom = 1;

    public ReportRendererPreview(IReportComposerBase reportComposer)
    {
        _reportComposer = reportComposer;
    }

    public SKSize Viewport
    {
        get => _viewport;
        set => this.RaiseAndSetIfChanged(ref _viewport, value);
    }

    public double Zoom
    {
        get => _zoom;
        set => this.RaiseAndSetIfChanged(ref _zoom, value);
    }

    /// <summary>
    /// One image stream per page, in page order, with the composer's current paper size and
    /// orientation.
    /// </summary>
    public IReadOnlyList<StreamContainer> Render()
    {
        return _reportComposer.GenerateImages()
            .Select(bytes => new StreamContainer(new MemoryStream(bytes, writable: false)))
            .ToList();
    }
}
