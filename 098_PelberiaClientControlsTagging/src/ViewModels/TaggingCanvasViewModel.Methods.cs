/*
 * Backs the tagging canvas view model's bindable state: scroll offsets are forwarded to
 * ScrollViewModel, zoom is kept uniform and bounded, and layout size and bounding box are derived
 * from the shapes' bounds. Most panel and dialog flags are plain ReactiveUI properties that raise
 * change notifications only when the value differs. Reset puts the scene back to an empty, default
 * state. The button helpers run commands on activated buttons, and the link walk follows
 * activation links between label buttons to gather their tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;
using SkiaSharp;
using Splat;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using SkiaSharp;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.ViewModels;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public partial class TaggingCanvasViewModel
{
  public ScrollViewModel ScrollViewModel { get; }

  /// <summary>
  /// Explicit IScrollContext implementation, so callers holding only the interface read and write
  /// the offsets stored on ScrollViewModel.
  /// </summary>
  double IScrollContext.HorizontalOffset
  {
    get => ScrollViewModel.HorizontalOffset;
    set => ScrollViewModel.HorizontalOffset = value;
  }

  double IScrollContext.VerticalOffset
  {
    get => ScrollViewModel.VerticalOffset;
    set => ScrollViewModel.VerticalOffset = value;
  }

  public float MinScale
  {
    get => _minScale;
    set => this.RaiseAndSetIfChanged(ref _minScale, value);
  }

  public float MaxScale
  {
    get => _maxScale;
    set => this.RaiseAndSetIfChanged(ref _maxScale, value);
  }

  /// <summary>
  /// Zoom is always uniform; the Y component of an assigned point is ignored.
  /// </summary>
  public override SKPoint Scale
  {
    get => _scale;
    // Example: with MinScale 0.5 and MaxScale 2, assigning X = 1.23456 rounds to 1.235 and stays
    // 1.235 after clamping; assigning 3 clamps to 2. If the result is near the current X, no
    // notification is raised.
    set
    {
      // Only allow scaling both X and Y proportionally.
      var scale = ((float)Math.Round(value.X, 3)).Clamp(MinScale, MaxScale);
      if (scale.NearEqualTo(_scale.X))
        return;

      this.RaiseAndSetIfChanged(ref _scale, new SKPoint(scale, scale));
    }
  }

  /// <summary>
  /// Uses the largest Right and Bottom of all shapes, so the area always starts at the canvas
  /// origin. Example: max right 200, max bottom 100, scale 1.5 gives 200*1.5+40 = 340 by 100*1.5+40
  /// = 190; with no shapes it is 40 by 40.
  /// </summary>
  public override SKSize LayoutSize
  {
    get
    {
      var layoutSize = Shapes.Any()
        ? new SKSize(Shapes.Max(s => s.Bounds.Right), Shapes.Max(s => s.Bounds.Bottom))
        : SKSize.Empty;

      return new SKSize(layoutSize.Width * _scale.X + LayoutSizeOffset,
        layoutSize.Height * _scale.Y + LayoutSizeOffset);
    }
  }

  public SKRect? ShapesBoundingBox
  {
    get
    {
      // Materialized once so the emptiness check and the union read the same snapshot.
      var shapes = Shapes.ToList();

      // Aggregate without a seed throws on an empty sequence, so an empty canvas returns null
      // instead.
      if (!shapes.Any())
        return null;

      var bounds = shapes.Select(o => o.Bounds).Aggregate(SKRect.Union);
      return new SKRect(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
    }
  }

  public override bool SupportsRightClick => true;

  /// <summary>
  /// Any undoable step in History counts as an unsaved change.
  /// </summary>
  public override bool IsDirty => History.CanUndo;

  public override bool AllowCanvasOverflow => true;

  public bool IsSideBarVisible
  {
    get => _isSideBarVisible.Value;
    set
    {
    }
  }

  public bool IsGeneralGroupExpanded
  {
    get => _isGeneralGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isGeneralGroupExpanded, value);
  }

  public bool IsCanvasGroupExpanded
  {
    get => _isCanvasGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isCanvasGroupExpanded, value);
  }

  public bool IsGridGroupExpanded
  {
    get => _isGridGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isGridGroupExpanded, value);
  }

  public bool IsLinksGroupExpanded
  {
    get => _isLinksGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isLinksGroupExpanded, value);
  }

  public bool IsLinksOptionsGroupExpanded
  {
    get => _isLinksOptionsGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isLinksOptionsGroupExpanded, value);
  }

  public bool IsVideoGroupExpanded
  {
    get => _isVideoGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isVideoGroupExpanded, value);
  }

  public bool IsImageGroupExpanded
  {
    get => _isImageGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isImageGroupExpanded, value);
  }

  public bool IsPositionGroupExpanded
  {
    get => _isPositionGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isPositionGroupExpanded, value);
  }

  public bool IsCurvePointGroupExpanded
  {
    get => _isCurvePointGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isCurvePointGroupExpanded, value);
  }

  public bool IsColorGroupExpanded
  {
    get => _isColorGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isColorGroupExpanded, value);
  }

  public bool IsTextStyleGroupExpanded
  {
    get => _isTextStyleGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isTextStyleGroupExpanded, value);
  }

  public bool IsOutlineGroupExpanded
  {
    get => _isOutlineGroupExpanded;
    set => this.RaiseAndSetIfChanged(ref _isOutlineGroupExpanded, value);
  }

  /// <summary>
  /// True if the user has the "Tag linking" option. Otherwise false.
  /// </summary>
  [Reactive]
  public partial bool HasTagLinkingPermission { get; protected set; }

  /// <summary>
  /// True if the user has the "Tagging" option. Otherwise false.
  /// </summary>
  [Reactive]
  public partial bool HasTaggingPermission { get; protected set; }

  public bool IsPropertiesDocked
  {
    get => _isPropertiesDocked;
    set => this.RaiseAndSetIfChanged(ref _isPropertiesDocked, value);
  }

  public IEnumerable<TransparencyValue> WindowTransparencyValues => _windowTransparencyValues;

  public TransparencyValue WindowTransparency
  {
    get => _windowTransparency;
    set => this.RaiseAndSetIfChanged(ref _windowTransparency, value);
  }

  public bool IsDialogPinned
  {
    get => _isDialogPinned;
    set => this.RaiseAndSetIfChanged(ref _isDialogPinned, value);
  }

  public string OpenTagHierarchyToolTip
  {
    get => _openTagHierarchyToolTip;
    set => this.RaiseAndSetIfChanged(ref _openTagHierarchyToolTip, value);
  }

  public string ToggleModeShortcut
  {
    get => _toggleTaggingEditModeShortcut;
    set => this.RaiseAndSetIfChanged(ref _toggleTaggingEditModeShortcut, value);
  }
  public string ToggleModeTooltip => $"Change view ({ToggleModeShortcut})";

  /// <summary>
  /// The three link kinds differ only by modifiers: activation adds Alt, deactivation adds Shift,
  /// exclusive uses the control modifier alone.
  /// </summary>
  public static string ActivationLinkTooltip =>
      $"Activation Link ({BuildShortcut([GetControlModifier(), GetAltModifier(), "click and drag"])})";
  public static string DeactivationLinkTooltip =>
      $"Deactivation Link ({BuildShortcut([GetControlModifier(), "Shift", "click and drag"])})";
  public static string ExclusiveLinkTooltip =>
      $"Exclusive Link ({BuildShortcut([GetControlModifier(), "click and drag"])})";

  public bool IsDialogOpened
  {
    get => _isDialogOpened;
    set => this.RaiseAndSetIfChanged(ref _isDialogOpened, value);
  }

  public bool StyleTabVisible => _styleTabVisible.Value;

  public TaggingPropertiesTabEnum SelectedPropertiesTab
  {
    get => _selectedPropertiesTab;
    set => this.RaiseAndSetIfChanged(ref _selectedPropertiesTab, value);
  }

  public int SelectedTaggingPropertiesColorTab
  {
    get => _selectedTaggingPropertiesColorTab;
    set => this.RaiseAndSetIfChanged(ref _selectedTaggingPropertiesColorTab, value);
  }

  public bool IsLoading
  {
    get => _isLoading;
    set => this.RaiseAndSetIfChanged(ref _isLoading, value);
  }

  protected IEnumerable<BasePropertyGroupViewModel> StylePropertyGroups => _stylePropertyGroups;

  public bool Initializing
  {
    get => _initializing;
    set => this.RaiseAndSetIfChanged(ref _initializing, value);
  }

  public bool IsDrawingToolSelected
  {
    get
    {
      // ShapeType.None, the drag-to-select tool set by SelectDragToSelectTool, falls to the
      // default branch and returns false.
      switch (NewShapeType)
      {
        case ShapeType.ButtonTag:
        case ShapeType.ButtonText:
        case ShapeType.Line:
        case ShapeType.CurveOne:
        // The header's drawing tools, whose starting styles the canvas keeps as prototypes.
        case ShapeType.ManualClip:
        case ShapeType.AutoClip:
        case ShapeType.Label:
        case ShapeType.Shell:
          return true;

        default:
          return false;
      }
    }
  }

  public bool IsPropertiesTabEnabled => HasSelection;

  /// <summary>
  /// Style settings apply either to the selected shapes or to the starting style of the chosen
  /// drawing tool.
  /// </summary>
  public bool CanStyle => HasSelection || IsDrawingToolSelected;

  protected override string CanvasFeatureName => "tagging";

  /// <summary>
  /// True if the user has the tagging mode license option. Otherwise false.
  /// </summary>
  public bool CanUseTaggingMode => canUseTaggingMode.Value;

  /// <summary>
  /// Occurs when an action is taken in any element.
  /// </summary>
  public event Action<BaseShapeActionData> ElementActionInvoked;

  /// <summary>
  /// Resets the canvas so that whole scene is empty.
  /// </summary>
  public virtual void Reset()
  {
    // Must run while the shapes are still in Shapes: active buttons get their command and
    // animation refresh before Clear removes them. With isCancel false, sustained labels are
    // skipped here and cancelled by the next call instead.
    FinishButtonsInProgress();
    DisarmAllSustainedLabels();

    Shapes.Clear();
    BackgroundColor = DefaultBackgroundColor;
    IsDisplayHotkeyEnabled = true;

    SwitchToDefaultTabs();
    ResetSelection();

    SelectDragToSelectTool();

    // Clearing the forced state after the other resets leaves the canvas in its normal enabled
    // handling.
    _forceDisabledState = null;
  }

  private void SelectDragToSelectTool()
  {
    NewShapeType = ShapeType.None;
  }

  protected void SwitchToDefaultTabs()
  {
    SelectedPropertiesTab = TaggingPropertiesTabEnum.Tags;
    SelectedTaggingPropertiesColorTab = 0;
  }

  /// <summary>
  /// With isCancel false, sustained labels stay armed and the others get the default command; with
  /// isCancel true, every activated button, sustained labels included, gets Cancel.
  /// </summary>
  public void FinishButtonsInProgress(bool isCancel = false)
  {
    // Materialized so the emptiness check, the commands and the refresh request all use the same
    // buttons, even if a command changes IsActivated.
    var buttonShapes = ShapesCurrentlyActivated
      .Where(s => isCancel || !IsSustainedLabelShape(s))
      .ToList();

    if (buttonShapes.Any())
    {
      buttonShapes.ForEach(s => s.ExecuteCommand(isCancel ? ExecuteShapeCommandArgs.Cancel : ExecuteShapeCommandArgs.Default));
      InvokeRefreshAnimationsRequest(buttonShapes);
    }
  }

  public void DisarmAllSustainedLabels()
  {
    // Copied to a list because cancelling changes IsActivated, which the lazy ArmedSustainedLabels
    // query filters on.
    var armed = ArmedSustainedLabels.ToList();
    if (armed.Count == 0)
      return;

    armed.ForEach(s => s.ExecuteCommand(ExecuteShapeCommandArgs.Cancel));
    InvokeRefreshAnimationsRequest(armed);
  }

  public IEnumerable<ButtonShape> ShapesCurrentlyActivated
  {
    get => Shapes.OfType<ButtonShape>().Where(x => x.IsActivated);
  }

  public IEnumerable<ButtonShape> ShapesCurrentlyNotActivated
  {
    get => Shapes.OfType<ButtonShape>().Where(x => !x.IsActivated);
  }

  /// <summary>
  /// Only ButtonTag shapes that are activated and whose configuration is a sustained action
  /// configuration count; other button types are excluded.
  /// </summary>
  public IEnumerable<ButtonShape> ArmedSustainedLabels => Shapes.OfType<ButtonShape>()
    .Where(s => s.ShapeType == ShapeType.ButtonTag && s.IsActivated
      && s.Configuration is IShapeActionConfiguration config && config.IsSustained);

  /// <summary>
  /// One visited set is shared across all armed labels, so a link reachable from several armed
  /// labels yields its tags once. The result is lazy and walks the links only when enumerated.
  /// </summary>
  public IEnumerable<TagDefinitionViewModel> GetActivationLinkedLabelTagsFromArmedSustainedLabels()
  {
    var visitedLinkIds = new HashSet<string>(StringComparer.Ordinal);
    foreach (var armed in ArmedSustainedLabels)
    {
      foreach (var tag in GetActivationLinkedLabelTagsFromShape(armed, visitedLinkIds))
        yield return tag;
    }
  }

  /// <summary>
  /// Depth-first walk over activation links. A link id is marked visited before its target is
  /// checked, so missing or non-label targets are skipped for good and cycles end. The starting
  /// shape's own id is not pre-marked. Example: A links to B, B links to A and C: the walk yields
  /// B's tags, then A's, then stops at B (visited), then yields C's.
  /// </summary>
  private IEnumerable<TagDefinitionViewModel> GetActivationLinkedLabelTagsFromShape(
    ButtonShape fromShape, HashSet<string> visitedLinkIds)
  {
    // A shape without an activation-linkable configuration, or with null ActivationLinkIds,
    // contributes nothing.
    var linkIds = fromShape.ActivationLinkableShapeConfiguration()?.ActivationLinkIds;
    if (linkIds == null)
      yield break;

    foreach (var linkId in linkIds)
    {
      if (!visitedLinkIds.Add(linkId))
        continue;

      // Link ids are matched to shapes by the string form of their Id.
      var target = Shapes.OfType<ButtonShape>()
        .FirstOrDefault(s => s.Id.ToString() == linkId);

      if (target is not ButtonShape { ShapeType: ShapeType.ButtonTag or ShapeType.ButtonText } targetButton)
        continue;

      // A label whose Tags is null yields no tags but is still walked further.
      if (targetButton.Configuration is IShapeTagConfiguration tagConfig && tagConfig.Tags != null)
      {
        foreach (var tag in tagConfig.Tags)
          yield return tag;
      }

      foreach (var tag in GetActivationLinkedLabelTagsFromShape(targetButton, visitedLinkIds))
        yield return tag;
    }
  }
}
