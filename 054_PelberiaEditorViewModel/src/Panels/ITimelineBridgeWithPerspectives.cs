using Pelberia.Editor.ViewModel.Timeline;

namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>
/// Supports switching between <see cref="TimelineSourceEditPerspectiveBase"/>s.
/// </summary>
public interface ITimelineBridgeWithPerspectives
{
    /// <summary>
    /// Gets the current row <see cref="Perspective"/> of type <see cref="TimelineSourceEditPerspectiveBase"/>.
    /// </summary>
    TimelineSourceEditPerspectiveBase SelectedRowPerspective {get; set;}
}
