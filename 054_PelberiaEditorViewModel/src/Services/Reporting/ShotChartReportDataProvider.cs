/*
 * Turns print arguments that carry one or more shot charts into a report composer. GetReport
 * builds render data for each chart: it loads the edit's clips through the data provider, maps
 * them to shot points and a court with the adapter factory, and renders them to an SKPicture
 * through an offscreen shot chart view. Several charts become separate pages, unless the report is
 * composite, in which case all their points are redrawn on one chart. The parameterless
 * constructor leaves the dependencies null, so unless GetRenderData is overridden every chart
 * yields no data and GetReport returns null.
 */
using System.Linq;
using Pelberia.Client.Reporting;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Client.Skia.Utilities;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters;
using SkiaSharp;

namespace Pelberia.Editor.ViewModel.Services.Reporting;

public class ShotChartReportDataProvider : IReportDataProvider<PrintCustomDrawingEventArgs>
{
    private const string ShotChartLabel = "Shot Chart";
    /// <summary>
    /// Fixed pixel size used both for each rendered chart and for the canvas that merges pictures.
    /// </summary>
    private const int ChartWidth = 500;
    private const int ChartHeight = 520;

    private readonly IDataProvider? _dataProvider;
    private readonly IShotChartAdapterFactory? _shotChartAdapterFactory;
    /// <summary>
    /// Optional; when null, clips are mapped without first going through a sports content adapter.
    /// </summary>
    private readonly ISportsContentAdapterFactory? _sportsContentAdapterFactory;

    public ShotChartReportDataProvider()
    {
    }

    public ShotChartReportDataProvider(
        IDataProvider dataProvider,
        IShotChartAdapterFactory shotChartAdapterFactory,
        ISportsContentAdapterFactory? sportsContentAdapterFactory = null)
    {
        _dataProvider = dataProvider;
        _shotChartAdapterFactory = shotChartAdapterFactory;
        _sportsContentAdapterFactory = sportsContentAdapterFactory;
    }

    public async Task<IReportComposerBase?> GetReport(PrintCustomDrawingEventArgs printArgs, bool useSelectionOnly, bool isComposite, string customTitle, PaperLayout paperLayout)
    {
        // A null argument, a null list or a list holding only nulls all end up as an empty array,
        // and the method returns null.
        var shotCharts = printArgs?.ShotCharts?.Where(x => x != null).ToArray() ?? [];
        if (shotCharts.Length == 0)
        {
            return null;
        }

        var showZones = printArgs.ShowZones;
        var drawings = new List<ShotChartRenderData>();
        foreach (var shotChart in shotCharts)
        {
            // Charts are rendered one after another, and any that yield no data are dropped, so
            // drawings can be shorter than shotCharts.
            var data = await GetRenderData(shotChart, isComposite, showZones).ConfigureAwait(false);
            if (data != null)
            {
                drawings.Add(data);
            }
        }

        if (drawings.Count == 0)
        {
            return null;
        }

        // Titles and file names count shotCharts, not drawings. For example, three composite
        // charts with no custom title give "3 Edits shot charts" and "3 Edits shot charts.pdf",
        // while three non-composite charts give "3 Shot Charts shot chart.pdf".
        var title = string.IsNullOrWhiteSpace(customTitle) ? GetDefaultTitle(shotCharts, isComposite) : customTitle;
        var fileName = GetFileName(title, isComposite, shotCharts.Length, customTitle);

        IReportComposerBase composer;
        // A single surviving drawing takes the single-picture branch even in composite mode,
        // because composite merging needs at least two drawings.
        if (!isComposite && drawings.Count > 1)
        {
            composer = new SequentialCustomDrawingComposer(
                drawings: drawings.Select(x => (x.Title, x.Picture)).ToArray(),
                reportMiniTitle: ShotChartLabel,
                fileName: fileName,
                upperLeftHeader: string.Empty)
            {
                Title = title
            };
        }
        else
        {
            var picture = isComposite && drawings.Count > 1
                ? BuildCompositePicture(drawings, showZones)
                : drawings[0].Picture;
            // A composite report shows the report title on the drawing; otherwise the chart's own
            // title is used.
            var drawingTitle = isComposite ? title : drawings[0].Title;
            composer = new CustomDrawingComposer(picture, drawingTitle, ShotChartLabel, fileName, description: string.Empty);
        }

        // Orientation is applied only when the composer derives from ReportComposerBase.
        if (composer is ReportComposerBase reportComposer)
        {
            reportComposer.IsLandscape = paperLayout == PaperLayout.Landscape;
        }

        return composer;
    }

    /// <summary>
    /// Overridable hook for producing one chart's render data; by default it builds the data from
    /// the chart's edit.
    /// </summary>
    protected virtual Task<ShotChartRenderData?> GetRenderData(PrintShotChartData shotChartData, bool isComposite, bool showZones)
    {
        return GetRenderDataInternal(shotChartData, isComposite, showZones);
    }

    internal async Task<ShotChartRenderData?> GetRenderDataInternal(PrintShotChartData shotChartData, bool isComposite, bool showZones)
    {
        var title = string.IsNullOrWhiteSpace(shotChartData.Title) ? ShotChartLabel : shotChartData.Title;

        // A chart with no edit id, or whose edit produces nothing, yields null and is skipped by
        // GetReport.
        if (!string.IsNullOrWhiteSpace(shotChartData.EditId))
        {
            var result = await TryBuildRenderDataForEdit(shotChartData.EditId, shotChartData.ClipCount, showZones).ConfigureAwait(false);
            if (result != null)
            {
                result.Title = title;
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null when the edit id is blank, when either required dependency is missing, or when
    /// the factory returns no adapter.
    /// </summary>
    internal async Task<ShotChartRenderData?> TryBuildRenderDataForEdit(
        string editId,
        int? clipCount = null,
        bool showZones = false)
    {
        if (string.IsNullOrWhiteSpace(editId) || _dataProvider == null || _shotChartAdapterFactory == null)
        {
            return null;
        }

        var shotChartAdapter = _shotChartAdapterFactory.Create();
        if (shotChartAdapter == null)
        {
            return null;
        }

        // With a clip count, the count-limited query is used and its Result read; otherwise Clips
        // is cast to IDataClipsProvider and the unlimited overload is called.
        IEnumerable<Pelberia.Data.CustomerClipState>? clips = clipCount.HasValue
            ? (await _dataProvider.Clips.GetClips(editId, clipCount.Value, CancellationToken.None).ConfigureAwait(false)).Result
            : await ((IDataClipsProvider)_dataProvider.Clips).GetClips(editId, default).ConfigureAwait(false);

        // No clips still produces a picture: an empty chart with no court chosen.
        clips ??= Array.Empty<Pelberia.Data.CustomerClipState>();

        var adapter = _sportsContentAdapterFactory?.GetDefault();
        // Each clip is passed to the sports content adapter, when there is one, before it is
        // wrapped for the shot chart adapter.
        foreach (var clip in clips)
        {
            adapter?.Process(clip);
        }

        var clipContents = clips.Select(clip => new ShotChartClipContent(clip, editId)).ToArray();
        var shotPoints = clipContents
            .Select(shotChartAdapter.GetShotPoint)
            .Where(point => point != null)
            .ToArray();

        // The court is chosen by majority vote. For example, if three of five clips map to one
        // court, one maps to another and one maps to none, the three-clip court wins. Clips with
        // no court are ignored, and a tie goes to the group that appears first.
        var court = clipContents
            .GroupBy(shotChartAdapter.GetCourtType)
            .Where(group => group.Key.HasValue)
            .OrderByDescending(group => group.Count())
            .FirstOrDefault()?.Key;

        var picture = RenderPicture(shotPoints, court, showZones);

        return new ShotChartRenderData
        {
            Picture = picture,
            Points = shotPoints,
            Court = court,
            Sport = _shotChartAdapterFactory.GetSport()
        };
    }

    private SKPicture BuildCompositePicture(IReadOnlyCollection<ShotChartRenderData> drawings, bool showZones)
    {
        // All points from every drawing are flattened into one set for the composite chart.
        var pointsByCourt = drawings
            .Where(x => x.Points is { Length: > 0 })
            .SelectMany(x => x.Points!)
            .ToArray();
        // When no drawing has any points, the existing pictures are layered onto one canvas
        // instead of being redrawn.
        if (pointsByCourt.Length == 0)
        {
            return MergePictures(drawings.Select(x => x.Picture));
        }

        // The dominant court is counted per drawing, not per point, so a drawing with many shots
        // still counts as one vote.
        var dominantCourt = drawings
            .Where(x => x.Court != null)
            .GroupBy(x => x.Court)
            .OrderByDescending(group => group.Count())
            .FirstOrDefault()?.Key;

        return RenderPicture(pointsByCourt, dominantCourt, showZones);
    }

    /// <summary>
    /// Renders a multi-select chart at the fixed size in print mode, with its icons and court label
    /// hidden. The view is disposed in the finally block even if rendering throws.
    /// </summary>
    private static SKPicture RenderPicture(
        Client.Controls.ShotChart.ViewModels.ShotPoint[] points,
        Client.Skia.Shapes.Abstraction.ShotChart.ShotChartCourt? court,
        bool showZones,
        Client.Controls.ShotChart.Enums.ShotChartSport sport)
    {
        var viewModel = new Client.Controls.ShotChart.ViewModels.ShotChartViewModel
        {
            Sport = sport,
            Mode = Client.Controls.ShotChart.Enums.ShotChartMode.MultiSelect,
            Zoning = showZones
                ? Client.Skia.Shapes.Abstraction.ShotChart.ShotChartZoning.Zones32
                : Client.Skia.Shapes.Abstraction.ShotChart.ShotChartZoning.None
        };
        // Without a court, the view model keeps its default court.
        if (court.HasValue)
        {
            viewModel.Court = court.Value;
        }
        viewModel.SetShotPoints(points);

        Client.Controls.ShotChart.ShotChartView? view = null;
        try
        {
            view = new Client.Controls.ShotChart.ShotChartView
            {
                ViewModel = viewModel,
                ShowDeleteIcon = false,
                ShowZonesIcon = false,
                ShowRotateIcon = false,
                ShowCourtTypeLabel = false
            };
            view.SetPrintMode(true);
            return view.RenderToSKPicture(ChartWidth, ChartHeight);
        }
        finally
        {
            view?.Dispose();
        }
    }

    private SKPicture RenderPicture(
        Client.Controls.ShotChart.ViewModels.ShotPoint[] points,
        Client.Skia.Shapes.Abstraction.ShotChart.ShotChartCourt? court,
        bool showZones)
        => RenderPicture(points, court, showZones, _shotChartAdapterFactory!.GetSport());

    /// <summary>
    /// Draws each picture at the origin, in order, on top of the earlier ones on one ChartWidth by
    /// ChartHeight canvas.
    /// </summary>
    private static SKPicture MergePictures(IEnumerable<SKPicture> pictures)
    {
        using var recorder = new SKPictureRecorder();
        var canvas = recorder.BeginRecording(SKRect.Create(0, 0, ChartWidth, ChartHeight));
        foreach (var picture in pictures)
        {
            canvas.DrawPicture(picture);
        }

        return recorder.EndRecording();
    }

    private static string GetDefaultTitle(PrintShotChartData[] shotCharts, bool isComposite)
    {
        if (shotCharts.Length == 1)
        {
            // Only a null title falls back to the label here; a blank title is returned as it is.
            return shotCharts[0].Title ?? ShotChartLabel;
        }

        if (isComposite)
        {
            return $"{shotCharts.Length} Edits shot charts";
        }

        return $"{shotCharts.Length} Shot Charts";
    }

    private static string GetFileNameEnding(bool isComposite, int shotChartsCount, string customTitle)
    {
        // Only a composite report of several charts with no custom title gets a bare ".pdf",
        // because its default title already names the shot charts.
        if (isComposite && shotChartsCount > 1 && string.IsNullOrWhiteSpace(customTitle))
        {
            return ".pdf";
        }

        return $" shot chart.pdf";
    }

    private static string GetFileName(string reportTitle, bool isComposite, int shotChartsCount, string customTitle)
    {
        return reportTitle + GetFileNameEnding(isComposite, shotChartsCount, customTitle);
    }

    /// <summary>
    /// Returns the fixed ending whatever the report mode, unlike the private overload.
    /// </summary>
    public string GetFileNameEnding()
    {
        return " shot chart.pdf";
    }
}
