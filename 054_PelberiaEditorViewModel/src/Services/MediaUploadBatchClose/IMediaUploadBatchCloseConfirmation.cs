using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose;

/// <summary>
/// One confirmation per logical close batch (app quit or close pane(s)), with optional "don't ask again" when the batch covers multiple panels.
/// </summary>
public interface IMediaUploadBatchCloseConfirmation
{
    /// <summary>
    /// True when the user chose not to be reminded again for per-panel upload confirmation.
    /// </summary>
    bool SkipPerPanelUploadReminder { get; }

    /// <summary>
    /// If upload in progress is needed, shows a confirmation before calling Upload() on each panel.
    /// </summary>
    /// <returns>
    /// Whether the confirmation was confirmed - true if confirmed.
    /// If not true, upload was not confirmed and content should not be closed/or application should not be closed.
    /// </returns>
    Task<bool> ConfirmIfNeededAsync(IEnumerable<PanelBaseViewModel> panels, MediaUploadBatchCloseKind kind);

    /// <summary>
    /// Clears the state of the confirmation.
    /// </summary>
    /// <see cref="ConfirmIfNeededAsync"/>
    void Clear();
}
