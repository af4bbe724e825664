namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;

/// <summary>
/// Identifies the two pinned text boxes on a Title Slide.
/// Values must match <c>TitleSlideTextBoxRole</c> in Client.Shared.
/// </summary>
public enum TitleSlideTextRole
{
    /// <summary>
    /// Explicit numbers keep these equal to TitleSlideTextBoxRole even if members are reordered.
    /// </summary>
    Unknown = 0,
    Title = 1,
    Comment = 2,
}
