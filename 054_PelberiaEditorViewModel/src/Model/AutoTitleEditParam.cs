using DynamicData.Kernel;

namespace Pelberia.Editor.ViewModel.Model;

/// <summary>
/// Parameters for the auto title edit dialog.
/// Specifies what fields to show and their initial values.
/// </summary>
public record AutoTitleEditParam(
    string ContentTitle,
    string Description,
    ulong? Duration,
    bool IsGroup,
    bool ShowDuration,
    bool ShowSimpleTextOverlay,
    string? SimpleTextOverlay,
    ulong RangeDurationMin = 0,
    bool IsMultipleItems = false,
    bool CanPickSlideLayoutTemplate = false,
    bool PreselectSlideLayoutTemplate = false)
{
    /// <summary>
    /// Creates parameters for editing a Slide (title, description, duration).
    /// </summary>
    /// <param name="contentTitle">Current content title.</param>
    /// <param name="description">Current description.</param>
    /// <param name="duration">Current duration.</param>
    /// <param name="isGroup">Whether this is a group creation/edit.</param>
    /// <param name="showDuration">Whether to show the duration field.</param>
    /// <param name="preselectSlideLayoutTemplate">Whether to pre-select the slide's template in the dialog.</param>
    public static AutoTitleEditParam CreateForSlide(
        string contentTitle,
        string description,
        ulong? duration,
        bool isGroup,
        bool showDuration,
        bool preselectSlideLayoutTemplate = false)
    {
        // Slides always allow template picking and hide the overlay. Minimum duration is 1 for a
        // single slide and 0 for a group.
        return new AutoTitleEditParam(
            contentTitle,
            description,
            duration,
            isGroup,
            showDuration,
            ShowSimpleTextOverlay: false,
            SimpleTextOverlay: null,
            RangeDurationMin: isGroup ? 0UL : 1UL,
            IsMultipleItems: false,
            CanPickSlideLayoutTemplate: true,
            PreselectSlideLayoutTemplate: preselectSlideLayoutTemplate);
    }

    /// <summary>
    /// Creates parameters for editing a PlaylistClip (title, description, simple text overlay).
    /// </summary>
    public static AutoTitleEditParam CreateForClip(
        string contentTitle,
        string description,
        string simpleTextOverlay)
    {
        // Clips never show the duration field or template picker. Duration is null, so there is no
        // starting value. Preselecting a template keeps its default, false.
        return new AutoTitleEditParam(
            contentTitle,
            description,
            Duration: null,
            IsGroup: false,
            ShowDuration: false,
            ShowSimpleTextOverlay: true,
            SimpleTextOverlay: simpleTextOverlay,
            RangeDurationMin: 0,
            IsMultipleItems: false,
            CanPickSlideLayoutTemplate: false);
    }

    /// <summary>
    /// Creates parameters for editing multiple items at once.
    /// </summary>
    public static AutoTitleEditParam CreateForMultipleItems(
        bool showDuration,
        ulong? duration,
        bool isGroup,
        bool showSimpleTextOverlay,
        bool canPickSlideLayoutTemplate = false)
    {
        // Title, description and overlay start as empty strings, even when the overlay is hidden.
        // The minimum duration follows the same group rule as slides. Template preselection stays
        // false.
        return new AutoTitleEditParam(
            ContentTitle: string.Empty,
            Description: string.Empty,
            Duration: duration,
            IsGroup: isGroup,
            ShowDuration: showDuration,
            ShowSimpleTextOverlay: showSimpleTextOverlay,
            SimpleTextOverlay: string.Empty,
            RangeDurationMin: isGroup ? 0UL : 1UL,
            IsMultipleItems: true,
            CanPickSlideLayoutTemplate: canPickSlideLayoutTemplate);
    }
}
