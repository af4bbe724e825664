using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// A menu that only shows property groups (e.g. the item properties) and arms no shape tool.
/// </summary>
public class TextOverlayNonShapeMenuViewModel(TextOverlayCanvasViewModel? canvas, MenuKind kind, params BasePropertyGroupViewModel[] relatedPropertyGroups)
    : TextOverlayMenuViewModel(canvas, kind, relatedPropertyGroups);
