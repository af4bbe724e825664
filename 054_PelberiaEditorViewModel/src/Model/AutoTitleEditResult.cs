using DynamicData.Kernel;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.Model;

/// <summary>
/// Result from the auto title edit dialog.
/// Contains the edited values as Optional - only changed values are set.
/// </summary>
public record AutoTitleEditResult(
    Optional<string> ContentTitle = default,
    Optional<string> Description = default,
    Optional<ulong> Duration = default,
    Optional<string> SimpleTextOverlay = default,
    Optional<string> SlideLayoutTemplateJson = default,
    uint Copies = 1)
{
    /// <summary>
    /// Creates a result from an AutoTitleDialogViewModel.
    /// Only includes values that were actually changed by the user.
    /// </summary>
    public static AutoTitleEditResult CreateFromAutoTitleDialog(AutoTitleDialogViewModel autoTitle)
    {
        // A field is Some only when flagged as changed; None leaves that value as it was. Duration
        // and overlay also need their field shown, so edits to hidden fields are dropped. The
        // template is set whenever one with non-empty json is selected, changed or not. Copies is
        // passed through as is.
        return new AutoTitleEditResult(
            ContentTitle: autoTitle.ContentTitleChanged ? Optional.Some(autoTitle.ContentTitle) : Optional<string>.None,
            Description: autoTitle.DescriptionChanged ? Optional.Some(autoTitle.Description) : Optional<string>.None,
            Duration: autoTitle.DurationChanged && autoTitle.ShowDuration ? Optional.Some(autoTitle.Duration) : Optional<ulong>.None,
            SimpleTextOverlay: autoTitle.SimpleTextOverlayChanged && autoTitle.ShowSimpleTextOverlay ? Optional.Some(autoTitle.SimpleTextOverlay) : Optional<string>.None,
            SlideLayoutTemplateJson: (autoTitle.SelectedSlideLayoutTemplate?.SlideLayoutTemplateItem?.TemplateDataJson is { Length: > 0 } templateJson)
                ? Optional.Some(templateJson) : Optional<string>.None,
            Copies: autoTitle.Copies);
    }

    /// <summary>
    /// Creates a result for updating the content title and duration of a group slide.
    /// </summary>
    /// <param name="contentTitle">New title.</param>
    /// <param name="duration">New duration.</param>
    public static AutoTitleEditResult CreateForGroupSlide(string contentTitle, ulong duration)
    {
        // Sets only title and duration; the other fields stay None and Copies stays 1.
        return new AutoTitleEditResult(
            ContentTitle: Optional.Some(contentTitle),
            Duration: Optional.Some(duration));
    }
}
