/*
 * Defines the matrix's row, column and cell view models. Rows and columns get their clip count
 * from a supplied function, run at most once through a Lazy on the first read of TotalCount or
 * MultilineDescription. Nodes that implement the customisable interfaces supply column width,
 * tooltip, enabled state and count formatting. Cells raise a Title change whenever Count changes.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Primitives;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Client.Skia.ViewModels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels;

internal abstract class MRowViewModel<T> : RowViewModel<T>
{
  private Lazy<decimal?>? _clipsCountLazy;

  protected MRowViewModel(T data, string title, Func<decimal?> clipsCountFunc, string? tooltip = null): base(data)
  {
    Title = title;
    Tooltip = tooltip;
    SetClipsCountFunc(clipsCountFunc);
  }

  public void SetClipsCountFunc(Func<decimal?> clipsCountFunc)
  {
    // A null function is replaced by one returning null, so TotalCount stays null and the
    // description leaves out the clips line.
    clipsCountFunc ??= () => null;
    // The Lazy caches its first result, so a new count is only seen after another call to this
    // method.
    _clipsCountLazy = new Lazy<decimal?>(clipsCountFunc);
  }

  public override decimal? TotalCount
    => _clipsCountLazy?.Value;

  public override IList<string> MultilineDescription
  {
    get
    {
      // The row label prefers Tooltip over Title.
      var result = new List<string> { "Row: " + (Tooltip ?? Title) };
      decimal? totalCount = _clipsCountLazy?.Value;
      if (totalCount is not null)
        result.Add($"Clips: {totalCount}");
      return result;
    }
  }
}

internal class MNodeRowViewModel : MRowViewModel<MatrixEditTagPerspectiveNode>
{
  public override RowFillVariant FillVariant => Data?.RowStyle?.RowFillVariant ?? default;
  public override bool IsTitleBold => Data?.RowStyle?.IsBoldTitle ?? false;

  public MNodeRowViewModel(MatrixEditTagPerspectiveNode node, string title, string tooltip, Func<decimal?> clipsCountFunc)
    : base(node, title, clipsCountFunc, tooltip)
  {
    // Nodes with custom counting show their header as the items display name.
    if (node is IMatrixTagPerspectiveNodeWithCustomCounting)
      ItemsDisplayName = node.Header;
  }
}

internal class MColumnViewModel<T> : MatrixColumnViewModel<T>
{
  private readonly string _title;
  private Lazy<decimal?>? _clipsCountLazy;

  public override string Title => _title;

  public override decimal? TotalCount
    => _clipsCountLazy?.Value;

  public MColumnViewModel(T data, MatrixViewModel dataContext, int columnIndex, string title, Func<decimal?> clipsCountFunc)
    : base(data, dataContext, (uint)columnIndex)
  {
    _title = title;
    SetClipsCountFunc(clipsCountFunc);
    if (data is ICustomisableMatrixTagPerspectiveNode node)
      Width = node.ColumnWidth;
    if (data is ICustomizableMatrixNodeTooltip tooltip)
      Tooltip = tooltip.Tooltip;
    // The tooltip falls back to the title when the node gives none.
    Tooltip ??= Title;
  }

  public void SetClipsCountFunc(Func<decimal?> clipsCountFunc)
  {
    clipsCountFunc ??= () => null;
    _clipsCountLazy = new Lazy<decimal?>(clipsCountFunc);
  }

  public override string TotalCountToString()
  {
    // Customisable nodes format the count themselves; other columns use the base formatting.
    if (Data is ICustomisableMatrixTagPerspectiveNode node)
      return node.FormatAsString(TotalCount);

    return base.TotalCountToString();
  }

  public override IList<string> MultilineDescription
  {
    get
    {
      var result = new List<string> { "Column: " + Tooltip};
      decimal? totalCount = _clipsCountLazy?.Value;
      if (totalCount is not null)
        result.Add($"Clips: {totalCount}");
      return result;
    }
  }
}

internal class MNodeColumnViewModel : MColumnViewModel<MatrixEditTagPerspectiveNode>
{
  public MNodeColumnViewModel(MatrixEditTagPerspectiveNode node, MatrixViewModel dataContext, int columnIndex, string title, Func<decimal?> clipsCountFunc)
    : base(node, dataContext, columnIndex, title, clipsCountFunc)
  {
    IsTitleBold = node.RowStyle?.IsBoldTitle ?? false;
  }
}

internal class MatrixCellViewModel<T> : Client.Controls.Timeline.MatrixCellViewModel
{
  private decimal? _count;
  public decimal? Count
  {
    get => _count;
    set
    {
      // A negative value is ignored only while the count is exactly 0, e.g. 0 then -1 stays 0, but
      // 2 then -1 becomes -1 and null then -1 is accepted.
      if (_count == 0 && value < 0)
        return;

      this.RaiseAndSetIfChanged(ref _count, value);
    }
  }
  public override string? Title
  {
    // Item2 is the column tag. Without a customisable column node, only a positive count is shown;
    // zero, negative and null give an empty title.
    get => Tags.Item2 is ICustomisableMatrixTagPerspectiveNode node
      ? node.FormatAsString(Count)
      : Count > 0
        ? Count.ToString()
        : string.Empty;
  }

  public string? TagsDescription { get; }

  public Tuple<T?, T?> Tags { get; }

  public MatrixCellViewModel(decimal? count, T rowTag, T columnTag, string? description)
    : base(CreateTooltip)
  {
    Tags = new(rowTag, columnTag);
    TagsDescription = description;
    Count = count;

    // The subscription fires at once and on every later Count change, keeping Title current.
    this.WhenAnyValue(vm => vm.Count)
      .Subscribe(_ => this.RaisePropertyChanged(nameof(Title)));

    // A customisable column sets width and enabled state from the node and returns early to skip
    // the default style width.
    if (columnTag is ICustomisableMatrixTagPerspectiveNode node)
    {
      Duration = node.ColumnWidth;
      IsEnabled = node.IsEnabled;
      return;
    }

    Duration = Style.Sizing.Matrix.ColumnWidth;
  }

  static ToolTipBaseViewModel? CreateTooltip(IncidentViewModel incident)
  {
    // The tooltip text is the description given at construction.
    var cell = (MatrixCellViewModel<T>)incident;
    return new ToolTipSimpleViewModel { Text = cell.TagsDescription };
  }
}

/// <summary>
/// Adapts the generic cell to event tags, taking an int count that is widened to decimal.
/// </summary>
internal class TagsCellViewModel(int count, EventTag rowTag, EventTag columnTag, string? description)
  : MatrixCellViewModel<EventTag>(count, rowTag, columnTag, description)
{
}
