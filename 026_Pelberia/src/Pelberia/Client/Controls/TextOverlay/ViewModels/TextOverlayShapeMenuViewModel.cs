using System;
using System.Windows.Input;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// A menu that arms a shape tool: choosing it sets the canvas's new shape type and applies the
/// tool's saved appearance to the shapes drawn with it.
/// </summary>
public partial class TextOverlayShapeMenuViewModel : TextOverlayMenuViewModel
{
    protected TextOverlayShapeMenuViewModel()
    {
    }

    public TextOverlayShapeMenuViewModel(TextOverlayCanvasViewModel? canvas, MenuKind kind, ShapeType shapeType, params BasePropertyGroupViewModel[] relatedPropertyGroups)
        : base(canvas, kind, relatedPropertyGroups)
    {
        ShapeType = shapeType;
    }

    public ShapeType ShapeType { get; }

    [Reactive]
    private TextOverlayCanvasShapeAppearanceData? _appearanceData;

    /// <summary>
    /// Run when the tool is chosen, e.g. to browse for the image of an image tool.
    /// </summary>
    public Action? OnSelectedAction { get; set; }

    /// <summary>
    /// A tool with a flyout (e.g. the sticker picker) is armed from its flyout, not by toggling.
    /// </summary>
    public bool HasFlyout { get; set; }

    public ICommand? CustomCommand { get; set; }

    /// <summary>
    /// Drawing tools pause the player so the shape is drawn on a still frame; the selection tool
    /// and live drawing leave it playing.
    /// </summary>
    public override bool ShouldPausePlayer => ShapeType is not (ShapeType.None or ShapeType.FreeHandDrawLive);
}
