/*
 * Builds PDF reports of baseball zone and spray charts by drawing the live chart controls onto PDF
 * pages, either for this one view or for every chart realized in the enclosing items list. A
 * caller first gets a path from SelectFilePath and then calls SavePdfReportToFile, which picks the
 * page orientation and sends the work to a single-chart or multi-chart pass. Layout lives in
 * RenderChartReport, which runs twice per chart: once with a null drawing context to measure, and
 * once to draw. The measured bounds decide page height and page breaks. Chart controls are
 * switched into print mode through ChartUIInfo.PrepareUI while rendering runs, and the logo bitmap
 * loaded at construction is released by Dispose.
 */
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Rendering;
using Avalonia.VisualTree;
using Pelberia.Baseball.Controls.HeatMap;
using Pelberia.Baseball.Core;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Model.MultiGame;
using Splat;
using System.Linq;
using Pelberia.Pdf;

namespace Pelberia.Baseball.App.MultiGame
{
  /// <summary>
  /// Responsible for generation of Baseball Pdf report.
  /// </summary>
  internal sealed class MultigamePdfReport : IDisposable
  {
    /// <summary>
    /// Found by walking the view's visual ancestors for the first control whose DataContext is a
    /// MultiEntityViewModel; it supplies the report name for the all-charts report types.
    /// </summary>
    private readonly MultiEntityViewModel _parent;
    private readonly ZoneSprayViewBase _view;
    private readonly MultiVisualizationViewModel _viewModel;
    /// <summary>
    /// Resolved once from the Splat locator and used to build formatted text for titles, filter
    /// criteria and the footer.
    /// </summary>
    private readonly IPdfFactory _pdff;
    /// <summary>
    /// Embedded logo drawn in the bottom-right corner by RenderFooter; released by Dispose.
    /// </summary>
    private readonly Bitmap _logo;

    /// <summary>
    /// Initializes a new instance of the <see cref="MultigamePdfReport" /> class.
    /// </summary>
    /// <param name="view">The view.</param>
    /// <param name="viewModel">The view model.</param>
    public MultigamePdfReport(ZoneSprayViewBase view, MultiVisualizationViewModel viewModel)
    {
      // First() throws if no ancestor carries a MultiEntityViewModel, so a report can only be
      // built for a view placed inside such a container.
      _parent = view.GetVisualAncestors().OfType<Control>().Select(v => v.DataContext).OfType<MultiEntityViewModel>().First();
      _view = view;
      _viewModel = viewModel;

      _pdff = Locator.Current.GetService<IPdfFactory>();


      // The resource stream is disposed when the constructor returns, after the Bitmap has been
      // created from it.
      using var stream = AssetLoader.Open(new Uri("resm:Pelberia.Baseball.App.Resources.Images.PelberiaLogo.png?assembly=Pelberia"));
      _logo = new Bitmap(stream);
    }

    ~MultigamePdfReport()
    {
      Dispose();
    }

    /// <summary>
    /// Uses the chart model's name for single-chart types, and for all-charts types the parent's
    /// selected report name, or the first report's when none is selected; with full set, the
    /// images-only all-charts type gets the multiple-charts label appended in parentheses.
    /// </summary>
    private string GetTitle(MultigamePdfReportType type, bool full = true)
    {
      string result = _viewModel.Model.Name;
      if (type is MultigamePdfReportType.AllCharts or MultigamePdfReportType.AllChartsImagesOnly)
      {
        result = _parent.SelectedReport?.Name ?? _parent.Reports.First().Name;
      }

      if (full && type == MultigamePdfReportType.AllChartsImagesOnly)
      {
        result = $"{result} ({(global::Pelberia.Baseball.Resources.Core.Master.MultipleSpaceCharts)})";
      }

      return result;
    }

    /// <summary>
    /// Asks the user for a destination with a save dialog and returns the dialog's result; the file
    /// name offered comes from the short title.
    /// </summary>
    public async Task<string> SelectFilePath(MultigamePdfReportType type, string path = null)
    {
      var reportTitle = GetTitle(type, full: false);
      // Punctuation becomes underscores and spaces are dropped, so a title "Lineup, Home (Top)"
      // becomes "Lineup_ Home _Top_" and then "Lineup_Home_Top_".
      var fileName = reportTitle.Replace(',', '_').Replace('(', '_').Replace(')', '_').Replace(" ", "").Replace("__", "_");
      if (type == MultigamePdfReportType.AllChartsImagesOnly)
      {
        // The images-only all-charts file name gets the multiple-charts label as a suffix so it
        // differs from the full report's default name.
        fileName = $"{fileName}_{(global::Pelberia.Baseball.Resources.Core.Master.MultipleCharts)}";
        reportTitle = $"{reportTitle} ({(global::Pelberia.Baseball.Resources.Core.Master.MultipleSpaceCharts)})";
      }
      // The configured PDF folder is the starting directory only when it exists; otherwise the
      // dialog's own default applies.
      var exportFolder = Locator.Current.GetService<IConfigurationProvider>().PdfDocumentsFolder;
      var dlg = new SaveFileDialog
      {
        InitialFileName = fileName,
        DefaultExtension = "pdf",
        Title = "Baseball Report",
        Directory = Directory.Exists(exportFolder) ? exportFolder : null,
        Filters = new System.Collections.Generic.List<FileDialogFilter> { new FileDialogFilter { Name = "Pdf", Extensions = new System.Collections.Generic.List<string> { "pdf" } }, }
      };
      // The owner window is the visual root of the view's parent, or null when the parent is not a
      // Visual or its root is not a Window.
      return await dlg.ShowAsync(_view.Parent as Visual is { } p ? p.GetVisualRoot() as Window : null);
    }
    /// <summary>
    /// Writes the report under its full title; the path is normally the one returned by
    /// SelectFilePath.
    /// </summary>
    public void SavePdfReportToFile(MultigamePdfReportType type, string pdfFilePath)
    {
      SaveReportToPdf(type, GetTitle(type), pdfFilePath);
    }

    private void SaveReportToPdf(MultigamePdfReportType type, string title, string path)
    {
      // Single-chart reports use landscape A4 so charts sit beside the side column; all-charts
      // reports stack charts vertically on portrait A4.
      Size pageSize = PdfDocumentSettings.A4Portrait;
      if (type is MultigamePdfReportType.SingleChart or MultigamePdfReportType.SingleChartImagesOnly)
      {
        pageSize = PdfDocumentSettings.A4LandScape;
      }
      PdfDocumentSettings settings = new PdfDocumentSettings
      {
        PageSize = pageSize
      };
      var meta = new PdfDocumentMetadata
      {
        Author = "Example Stats Company",
        Creation = DateTime.Now,
        Creator = "Example Stats Company",
        Keywords = "Example Stats Company, Baseball",
        Modified = DateTime.Now,
        Producer = "Example Stats Company",
        Subject = "Baseball Report PDF",
        Title = title
      };
      var pdff = Locator.Current.GetService<IPdfFactory>();
      this.LogInformation(LogAreaBaseballClient.PDFSendTo, $"Generating {type} pdf report '{title}' to {path}");

      // All pages must be added inside this block, before the document is disposed.
      using (var document = pdff.CreateDocument(path, settings, meta))
      {
        switch (type)
        {
          case MultigamePdfReportType.SingleChart:
          case MultigamePdfReportType.SingleChartImagesOnly:
            {
              // Statistics are rendered only for the full single-chart report; the images-only
              // variant omits them.
              var ro = new RenderOptions { Stats = type == MultigamePdfReportType.SingleChart };
              var ci = new ChartUIInfo(_view, _viewModel);
              UpdateChartVisibilityOptions(ci, ro);
              // For images only, a fixed preferred chart size fills the page: 510 for each of two
              // side-by-side charts, or one chart as tall as the page less 30 for margins and 50
              // for the title, e.g. a 595-high page gives 515.
              if (type == MultigamePdfReportType.SingleChartImagesOnly)
              {
                // 2 charts in 1 row
                if ((ro.Spray && ro.Pitch) || (ro.Spray && ro.InfieldSpray))
                {
                  // Pitch plus spray (equal-pitch-spray or the fallback type) and spray plus
                  // infield spray are the two-chart cases.
                  ro.ChartPreferedSize = 510;
                }
                else
                {
                  // 1 chart
                  ro.ChartPreferedSize = Math.Floor(pageSize.Height - 30 - 50); // 30 - page margins; 50 for title
                }
              }
              // Controls stay in print mode only while this scope is open, and both the measure
              // and the draw pass need them prepared.
              using (ci.PrepareUI())
              {
                if (type == MultigamePdfReportType.SingleChart)
                {
                  // Only the full report, which carries statistics, may grow taller than A4; the
                  // images-only sizes are chosen to fit.
                  pageSize = ResizePage(pageSize, ro, ci);
                }

                using (IPdfDrawingContextImpl page = document.AddPage(pageSize))
                {
                  // Drawing starts at the origin; RenderChartReport adds its own margin.
                  RenderChartReport(pageSize, page, page.DrawingContext, new Point(), ci, ro);
                }
              }
            }
            break;
          case MultigamePdfReportType.AllCharts:
          case MultigamePdfReportType.AllChartsImagesOnly:
            {
              GenerateMultiChartsReport(type, pageSize, document);
            }
            break;
        }
        this.LogInformation(LogAreaBaseballClient.PDFSendTo, $"Generated {type} pdf report '{title}' to {path}");
      }
    }

    /// <summary>
    /// Calculates and resizes pageSize based on amount of data.
    /// </summary>
    /// <param name="pageSize">Size of the page.</param>
    /// <param name="options">The options.</param>
    /// <param name="ci">The chart info.</param>
    /// <returns>Updated page size.</returns>
    private Size ResizePage(Size pageSize, RenderOptions options, ChartUIInfo ci)
    {
      // use size returned from render call
      var rendered = RenderChartReport(pageSize, null, null, new Point(), ci, options); // measure
      // Example: a measured height of 900 on an 842-high page gives 900 + 15 = 915 > 842, so the
      // page becomes 915 high; shorter content leaves the size unchanged, so pages never shrink.
      if (rendered.Height + _footerPadding > pageSize.Height)
      {
        pageSize = pageSize.WithHeight(rendered.Height + _footerPadding);
      }
      return pageSize;
    }

    private const double _footerPadding = 15;

    /// <summary>
    /// Lays out every realized chart of the enclosing list, filling each page top to bottom and
    /// starting a new page when the next chart's measured bottom would pass the page height.
    /// </summary>
    private void GenerateMultiChartsReport(MultigamePdfReportType type, Size pageSize, IPdfDocument document)
    {
      // The full-width title is off; statistics appear only for the full all-charts type.
      var opt = new RenderOptions
      {
        Stats = type == MultigamePdfReportType.AllCharts,
        Title = false,
      };
      if (type == MultigamePdfReportType.AllChartsImagesOnly)
      {
        // Two charts fit one above the other, e.g. a page 842 high gives Floor(792 / 2) = 396 per
        // chart.
        opt.ChartPreferedSize = Math.Floor((pageSize.Height - 50) / 2d);
      }
      // Charts come from the containers currently realized by the nearest ItemsControl ancestor,
      // each giving its first ZoneSprayViewBase; First() throws if a container has none.
      var infos = _view.GetVisualAncestors().OfType<ItemsControl>().First().GetRealizedContainers()
        .Select(c => c.GetVisualDescendants().OfType<ZoneSprayViewBase>().First())
        .ToArray()
        .Select(c => new ChartUIInfo(c, (MultiVisualizationViewModel)c.DataContext))
        .ToList();

      // With the default options both flags are true, so each chart gets its small title at the
      // top of the side column.
      if (opt.Legend || opt.FilterSelection)
      {
        opt.TitleOnRight = true;
      }

      // All charts stay in print mode until the whole report is written and leave it together when
      // this method returns.
      using var disposable = new CompositeDisposable();

      foreach (var inf in infos)
      {
        disposable.Add(inf.PrepareUI());
      }
      var origPageSize = pageSize;
      while (infos.Any())
      {
        // Each page starts from the original size and is grown, if needed, to fit the first
        // remaining chart on its own.
        pageSize = ResizePage(origPageSize, opt, infos[0]);
        var pageFilled = true;
        using (IPdfDrawingContextImpl page = document.AddPage(pageSize))
        {
          var dc = page.DrawingContext;
          Point initialOffset = new Point();
          while (pageFilled && infos.Any())
          {
            var info = infos[0];
            // The shared options are reset for this chart's type before its measure and draw
            // passes.
            UpdateChartVisibilityOptions(info, opt);
            // Passing the page with a null drawing context only measures; if the chart would end
            // below the page it stays in the list for the next page.
            if (RenderChartReport(pageSize, page, null, initialOffset, info, opt).Bottom > pageSize.Height)
            {
              pageFilled = false;
              break;
            }
            infos.RemoveAt(0);

            // The chart is drawn at the current offset, and the next one starts at its bottom
            // edge.
            initialOffset = initialOffset.WithY(RenderChartReport(pageSize, page, dc, initialOffset, info, opt).Bottom);
          }
        }
      }
    }

    /// <summary>
    /// Resets Pitch, Spray and InfieldSpray every time because one options object is reused across
    /// charts; PitchOnly drops spray, SprayOnly drops pitch, EqualSprayInfieldSpray swaps pitch for
    /// infield spray, and any other type keeps pitch and spray.
    /// </summary>
    private void UpdateChartVisibilityOptions(ChartUIInfo info, RenderOptions opt)
    {
      // A selection that is not a ZoneSprayChartType falls back to EqualPitchSpray, which shows
      // pitch and spray.
      ZoneSprayChartType type = info._viewModel.SelectedChartType is ZoneSprayChartType chartType ? chartType : ZoneSprayChartType.EqualPitchSpray;
      opt.Pitch = true;
      opt.Spray = true;
      opt.InfieldSpray = false;
      switch (type)
      {
        case ZoneSprayChartType.PitchOnly:
          {
            opt.Spray = false;
            break;
          }
        case ZoneSprayChartType.SprayOnly:
          {
            opt.Pitch = false;
            break;
          }
        case ZoneSprayChartType.EqualSprayInfieldSpray:
          {
            opt.Pitch = false;
            opt.InfieldSpray = true;
            break;
          }
      }
    }

    /// <summary>
    /// Lays controls out in a row or column from startOffset, drawing them only when page is
    /// non-null, and returns the block's bounds. A control of zero extent along the stacking axis
    /// adds nothing, and each other one adds its size plus margin; e.g. widths 100 and 200, heights
    /// 50 and 80, margin 10 in a row give a 320 by 80 block.
    /// </summary>
    private Rect RenderUIStacked(IPdfDrawingContextImpl page, IEnumerable<Control> controls, bool horizontal, Point startOffset, Vector scale = new Vector(), double margin = 0)
    {
      Size size = new Size(0, 0);
      Point offset = startOffset;
      foreach (var control in controls)
      {
        var r = RenderUI(page, control, offset, scale, true);

        if (horizontal)
        {
          offset = offset.WithX(r.Right + margin);

          if (r.Width > 0)
          {
            size = size.WithWidth(size.Width + r.Width + margin);
          }
          if (r.Height > size.Height)
          {
            size = size.WithHeight(r.Height);
          }
        }
        else
        {
          offset = offset.WithY(r.Bottom + margin);
          if (r.Height > 0)
          {
            size = size.WithHeight(size.Height + r.Height + margin);
          }
          if (r.Width > size.Width)
          {
            size = size.WithWidth(r.Width);
          }
        }
      }

      return new Rect(startOffset, size);
    }

    /// <summary>
    /// Draws one control translated to offset and, when scale is not the default zero vector,
    /// scaled; with a null page it only reports the size, which is the control's current bounds
    /// multiplied by scale unless scale is zero.
    /// </summary>
    private Rect RenderUI(IPdfDrawingContextImpl page, Control control, Point offset, Vector scale = new Vector(), bool ignoreboundsoffset = false)
    {
      if (page is not null)
      {
        // Both transforms are popped when the usings end, so later drawing is unaffected.
        using (MoveTo(page.DrawingContext, offset))
        using (IDisposable scaleDisposable = scale.Equals(new Vector()) ? Disposable.Empty : page.DrawingContext.PushTransform(Matrix.CreateScale(scale)))
        {
          page.Render(control);
        }
      }

      Size size = scale.Equals(new Vector()) ? control.Bounds.Size : control.Bounds.Size * scale;

      return new Rect(offset, size);
    }

    /// <summary>
    /// Draws the chart model's name as centered, wrapped bold text with an underline and returns
    /// the area from point down past the underline; with a null dc it only measures. Full titles
    /// use 18-point text across the page width less margins, small ones 12-point in a 300 width,
    /// and maxwidth overrides either width.
    /// </summary>
    private Rect RenderTitle(Size pageSize, IPdfDrawingContextImpl page, DrawingContext dc, ChartUIInfo info, Point point, double m, bool small = false, double? maxwidth = null)
    {
      var title = info._viewModel.Model.Name;
      Point offset = point;
      var titleFontSize = !small ? 18 : 12;
      var width = !small ? pageSize.Width - 2 * m : 300;
      if (maxwidth != null)
      {
        width = maxwidth.Value;
      }
      var titleText = _pdff.CreateFormattedText(title, new Typeface(SettingsFontFamily.GetFontFamily(info.FontFamily.Name, info._viewModel.Model.Language), FontStyle.Normal, FontWeight.Bold, FontStretch.Normal), titleFontSize, TextAlignment.Center, TextWrapping.Wrap, new Size(width, pageSize.Height - 2 * m));
      Point centered = offset;
      dc?.DrawText(titleText, centered);

      // Example: text 22 high at y 10 with m 10 puts the underline at y 42 and the returned bottom
      // at 52.
      offset = offset.WithY(offset.Y + titleText.Height + m);
      // underline
      dc?.DrawLine(new Pen(Brushes.Black), offset.WithX(offset.X + 4 * m), offset.WithX(width));
      // separation
      offset = offset.WithY(offset.Y + m); // just separation line
      // The returned right edge is the text width itself, not point.X plus that width.
      offset = offset.WithX(width);
      return new Rect(point, offset);
    }

    /// <summary>
    /// Draws the filter caption and the wrapped filter summary clipped to constraint and returns
    /// the area used: constraint wide and as tall as the caption plus the summary height plus 2,
    /// that last part capped at the constraint height. For example, a caption 14 high and a summary
    /// 40 high in a 280-high constraint give a 56-high block.
    /// </summary>
    private Rect RenderFilterCriteria(Size pageSize, IPdfDrawingContextImpl page, DrawingContext dc, ChartUIInfo info, Point point, Size constraint)
    {
      var offset = point;
      var crit = info.FilterSelectionCaption;
      var critData = info.FilterSelectionText;
      var m = 2;
      var fontSize = info.FontSize;
      var font = new Typeface(SettingsFontFamily.GetFontFamily(info.FontFamily.Name, info._viewModel.Model.Language), FontStyle.Normal, FontWeight.Normal, FontStretch.Normal);
      var critText = _pdff.CreateFormattedText(crit, font, fontSize, TextAlignment.Left, TextWrapping.NoWrap, constraint);
      FormattedText critDataText = _pdff.CreateFormattedText(critData, font, fontSize, TextAlignment.Left, TextWrapping.Wrap, constraint);

      // The clip is popped right after both texts are drawn; when dc is null no clip is pushed.
      var clipDisposable = dc?.PushClip(new Rect(offset, constraint));
      {
        dc?.DrawText(critText, offset);
        Point critDataOffset = offset.WithY(offset.Y + critText.Height + m);

        dc?.DrawText(critDataText, critDataOffset);
        clipDisposable?.Dispose();

        critDataOffset = critDataOffset.WithY(offset.Y + critDataText.Height + m);
        offset = offset.WithX(offset.X + constraint.Width);

        offset = offset.WithY(offset.Y + Math.Min(critDataOffset.Y - offset.Y, constraint.Height) + critText.Height);

        return new Rect(point, offset);
      }
    }

    /// <summary>
    /// Switches and sizes shared by the measure and draw passes; a ChartPreferedSize of zero means
    /// charts scale only to fit the width.
    /// </summary>
    private class RenderOptions
    {
      public double ChartPreferedSize;
      public bool TitleOnRight;
      public bool Title = true;
      public bool Pitch = true;
      public bool Summary = true;
      public bool Spray = true;
      public bool InfieldSpray = false;
      public bool Legend = true;
      public bool FilterSelection = true;
      public bool Stats = true;
    }
    /// <summary>
    /// Collects the named parts of one chart view, plus the filter text and font used in the
    /// report, so both passes address the same controls.
    /// </summary>
    private class ChartUIInfo
    {
      public Panel Pitch { get; }
      public SprayChartControl Spray { get; }
      public SprayChartControl InfieldSpray { get; }
      public Panel Legend { get; }
      public Panel FilterSelection { get; }
      public Panel PitchStats { get; }
      public string FilterSelectionCaption { get; }
      public string FilterSelectionText { get; }
      public FontFamily FontFamily { get; }
      public double FontSize { get; }
      public ZoneSprayViewBase _view { get; }
      public MultiVisualizationViewModel _viewModel { get; }
      /// <summary>
      /// Members may be null; PrepareUI keeps only those that implement IPrintableControl.
      /// </summary>
      private IEnumerable<Control> All
      {
        get
        {
          yield return _view;
          yield return Pitch;
          yield return Spray;
          yield return InfieldSpray;
          yield return Legend;
          yield return FilterSelection;
          yield return PitchStats;
        }
      }

      public ChartUIInfo(ZoneSprayViewBase view, MultiVisualizationViewModel viewModel)
      {
        _view = view;
        _viewModel = viewModel;
        Pitch = view.Find<Panel>("zoneViewPanel");
        Spray = view.Find<SprayView>("sprayView").FindControl<SprayChartControl>("sprayChart");
        InfieldSpray = view.Find<SprayView>("infieldSprayView").FindControl<SprayChartControl>("sprayChart");
        // These use the class's own Find, which scans visual descendants and yields null when
        // nothing matches.
        Legend = Find<Panel>("legend");
        FilterSelection = Find<Panel>("filterSelection");
        PitchStats = Find<Panel>("pitchStats");
        FilterSelectionCaption = global::Pelberia.Baseball.Resources.Core.Master.FilterCriteria + ":";
        FilterSelectionText = viewModel.Model.DataFilter.GetPdfFilterSummary();

        // First() throws when the filter panel holds no TextBlock named filterCriteriaText; only
        // its font family is kept, while the size is fixed at 12.
        var filterCriteriaText = FilterSelection.GetSelfAndVisualDescendants().OfType<TextBlock>().First(t => t.Name == "filterCriteriaText");
        FontFamily = filterCriteriaText.FontFamily;
        FontSize = 12;
      }
      /// <summary>
      /// Returns the first visual descendant of type T with the given name, the first of type T
      /// when name is null or empty, or null if none matches.
      /// </summary>
      internal T Find<T>(string name = null) where T : Control => _view.GetVisualDescendants().OfType<T>().FirstOrDefault(v => string.IsNullOrEmpty(name) || v.Name == name);

      /// <summary>
      /// Puts each printable part into print mode and returns one disposable that undoes them all,
      /// so rendering must happen before it is disposed.
      /// </summary>
      public IDisposable PrepareUI()
      {
        CompositeDisposable d = new CompositeDisposable();

        foreach (var c in All.OfType<IPrintableControl>())
        {
          d.Add(c.PreparePrint());
        }
        return d;
      }
    }

    /// <summary>
    /// Lays out one chart report at initialOffset: optional title, a side column with filter
    /// selection and legend, the chart row to its right, and statistics below, and returns the area
    /// used from the origin. With a null dc nothing is drawn, because each control render then gets
    /// a null page, so the same code serves as measure and draw pass.
    /// </summary>
    private Rect RenderChartReport(Size pageSize, IPdfDrawingContextImpl page, DrawingContext dc, Point initialOffset, ChartUIInfo info, RenderOptions opt)
    {
      double m = 10;
      initialOffset += new Point(m, m);

      Point offset = initialOffset;
      Vector scale = new Vector(1, 1);

      var renderedControls = new List<Control>();
      // Seeding an empty rect at the origin keeps the final Min and Max calls off an empty list
      // and pins the result's left and top at zero.
      var rectangles = new List<Rect> { new Rect() };
      if (opt.Title)
      {
        var titleRect = RenderTitle(pageSize, page, dc, info, offset, m, maxwidth: null); // measure title
        offset = initialOffset = offset.WithY(titleRect.Bottom); // move for other controls
      }
      var m2 = 10;
      // Width allowed for the side column: 30% of the usable width less m2, e.g. 0.3 × 575 − 10 =
      // 162.5 on a 595-wide page.
      var vw = 0.3 * (pageSize.Width - 2 * m) - m2;
      if (opt.TitleOnRight)
      {
        offset = offset.WithY(RenderTitle(pageSize, page, dc, info, offset, m, small: true, maxwidth: Math.Min(400, vw - m2)).Bottom); // move for other controls
      }
      if (opt.FilterSelection)
      {
        renderedControls.Add(info.FilterSelection);
      }
      if (opt.Legend)
      {
        renderedControls.Add(info.Legend);
      }
      var rc = new List<Control>();
      if (opt.Pitch && info.Pitch is not null)
      {
        rc.Add(info.Pitch);
      }
      if (opt.Spray && info.Spray is not null)
      {
        rc.Add(info.Spray);
      }
      if (opt.InfieldSpray && info.InfieldSpray is not null)
      {
        rc.Add(info.InfieldSpray);
      }
      // Measures the chart row unscaled, only to compare its height with the side column.
      Rect todown = rc.Any() ? RenderUIStacked(null, rc, true, offset, new Vector(), m) : new Rect(); // measure
      bool legendMoved = false;
      if (renderedControls.Any())
      {
        // The scale is taken from the legend alone, or from the filter panel when it is the only
        // side control.
        IEnumerable<Control> ordered = renderedControls.Where(cc => cc != info.FilterSelection);
        if (!ordered.Any())
        {
          ordered = renderedControls;
        }
        var toRight = RenderUIStacked(null, ordered, false, offset, new Vector(), m); // measure
        if (toRight.Width > vw)
        {
          // Uniform scale of vw over the column's right edge, which includes the starting X; it is
          // applied later to the whole side column.
          scale = new Vector(vw / toRight.Right, vw / toRight.Right);
        }

        toRight = RenderUIStacked(null, renderedControls, false, offset, new Vector(), m); // measure
        // The filter panel leaves the column when there is a chart row and the scaled column is
        // more than 5 taller than that row or taller than the page.
        if (todown != new Rect() && opt.FilterSelection && (todown.Height + 5 < toRight.Height * scale.Y || pageSize.Height < toRight.Height * scale.Y))
        {
          legendMoved = true;
        }
        if (legendMoved)
        {
          // In its place the filter becomes plain text across the page width less 4m, at most a
          // third of the page high, and the column continues below it.
          toRight = RenderFilterCriteria(pageSize, page, dc, info, offset, new Size(pageSize.Width - 4 * m, pageSize.Height / 3d));
          rectangles.Add(toRight);
          renderedControls.Remove(info.FilterSelection);
          offset = offset.WithY(toRight.Bottom + m);
        }
        toRight = RenderUIStacked(dc is null ? null : page, renderedControls, false, offset, scale, m);

        rectangles.Add(toRight);

        renderedControls.Clear();
        // The chart row begins just right of the column; with m and m2 both 10 and scale 1 the two
        // terms cancel.
        offset = offset.WithX(toRight.Right + m - (m2 * scale.X));
      }

      var h = pageSize.Width - offset.X - m;

      scale = new Vector(1, 1);
      // The chart that sets the scale is a visible pitch panel, else a visible spray chart; having
      // neither throws.
      Control chart = info.Pitch is { IsVisible: true } ? info.Pitch : info.Spray is { IsVisible: true } ? info.Spray : throw new InvalidOperationException($"Either Pitch or Spray property needs to be set.");

      // Charts shrink when two at natural width would overflow the remaining width h, e.g. h 400
      // and width 300 give 400 / 600 ≈ 0.67; a preferred size replaces this, e.g. 510 / 300 = 1.7.
      if (chart.Bounds.Width * 2 > h || opt.ChartPreferedSize > 0)
      {
        var p = h / (chart.Bounds.Width * 2);
        if (opt.ChartPreferedSize > 0)
        {
          p = opt.ChartPreferedSize / (chart.Bounds.Width);
        }
        scale = new Vector(p, p);
      }


      if (opt.Pitch && info.Pitch is not null)
      {
        renderedControls.Add(info.Pitch);
      }
      if (opt.Spray && info.Spray is not null)
      {
        renderedControls.Add(info.Spray);
      }
      if (opt.InfieldSpray && info.InfieldSpray is not null)
      {
        renderedControls.Add(info.InfieldSpray);
      }

      if (renderedControls.Any())
      {
        // The charts are drawn or measured side by side with a gap of 2.
        var rec = RenderUIStacked(dc is null ? null : page, renderedControls, true, offset, scale, 2);
        rectangles.Add(rec);
        renderedControls.Clear();
      }

      // Content below continues under the lowest edge of the title, column and chart row.
      offset = offset.WithY(rectangles.Max(v => v.Bottom));

      if (opt.Stats)
      {
        offset = offset.WithY(offset.Y + m).WithX(m);

        // Statistics start at the left margin under everything else and are rendered unscaled.
        var rstats = RenderUI(dc is null ? null : page, info.PitchStats, offset);
        rectangles.Add(rstats);

        offset = offset.WithX(rstats.Right + 2);
      }

      RenderFooter(pageSize, page, dc, info);

      // Because of the seed rect the position is zero and the size is the furthest right and
      // bottom edge, so Height equals the content's bottom.
      return new Rect(rectangles.Min(v => v.X), rectangles.Min(v => v.Y), rectangles.Max(v => v.Right), rectangles.Max(v => v.Bottom));
    }

    private void RenderFooter(Size pageSize, IPdfDrawingContextImpl page, DrawingContext dc, ChartUIInfo info)
    {
      if (dc is null)
      {
        return;
      }

      // The year range ends at the current year.
      string text = $"{(global::Pelberia.Baseball.Resources.Core.Master.CopyrightMark)} 2017-{DateTime.Now.Year} {(global::Pelberia.Baseball.Resources.Core.Master.IxtaNorTechnologyLLC)}";
      var textDrawing = _pdff.CreateFormattedText(text, new Typeface(SettingsFontFamily.GetFontFamily(info.FontFamily.Name, info._viewModel.Model.Language), FontStyle.Normal), 8, TextAlignment.Center, TextWrapping.Wrap, pageSize.WithHeight(0));
      Point textOffset = new Point(0, pageSize.Height - textDrawing.Height - 5);
      page?.DrawingContext?.DrawText(textDrawing, textOffset);

      var imgdest = new Rect(0, 0, _logo.PixelSize.Width, _logo.PixelSize.Height);

      var rw = 100;
      // The logo is drawn 100 wide with its aspect ratio kept, e.g. a 400 by 200 pixel image
      // becomes 100 by 50.
      var rh = rw / imgdest.Width * imgdest.Height;
      var r = new Rect(pageSize.Width - rw, pageSize.Height - rh, rw, rh);

      page?.DrawingContext.DrawImage(_logo, imgdest, r);
    }

    /// <summary>
    /// Pushes a translation to offset and returns the disposable that pops it; a zero offset pushes
    /// nothing.
    /// </summary>
    private IDisposable MoveTo(DrawingContext dc, Point offset)
    {
      if (offset == new Point())
      {
        return Disposable.Empty;
      }

      Matrix m = Matrix.CreateTranslation(offset);
      return dc.PushTransform(m);
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      // Runs from both Dispose and the finalizer; after an explicit Dispose, finalization is
      // suppressed so it does not run again.
      _logo?.Dispose();
      GC.SuppressFinalize(this);
    }
  }
}
