using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

/// <summary>
/// Defines configuration for the pinned Title Slide title or comment text box.
/// </summary>
public interface ITitleSlideTextBoxShapeConfiguration : IEditableTextBoxConfiguration
{
    /// <summary>
    /// An unassigned role reads as Unknown, since Unknown is value 0.
    /// </summary>
    TitleSlideTextRole Role { get; set; }
}
