/*
 * Asks once, before a batch of panels closes, whether edits with media not yet uploaded should be
 * uploaded. ConfirmIfNeededAsync gathers the distinct closable edits that need a reminder and
 * shows a single dialog. On Yes it starts the uploads, and it sets SkipPerPanelUploadReminder when
 * the close may go ahead. The flag stays set until Clear resets it.
 */
using Pelberia.Data;
using Pelberia.Editor.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Resources;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose;

public class MediaUploadBatchCloseConfirmation : IMediaUploadBatchCloseConfirmation
{
    private readonly IDialogService _dialogService;
    private readonly IEditMediaUploadReminder _mediaUploadReminder;
    private readonly IEditMediaUploader _editMediaUploader;

    /// <summary>
    /// Set to true on every path where ConfirmIfNeededAsync returns true; only Clear sets it back
    /// to false.
    /// </summary>
    public bool SkipPerPanelUploadReminder
    {
        get;
        private set;
    }

    public MediaUploadBatchCloseConfirmation(
        IDialogService dialogService,
        IEditMediaUploadReminder mediaUploadReminder,
        IEditMediaUploader editMediaUploader)
    {
        _dialogService = dialogService
            ?? throw new ArgumentNullException(nameof(dialogService));
        _mediaUploadReminder = mediaUploadReminder
            ?? throw new ArgumentNullException(nameof(mediaUploadReminder));
        _editMediaUploader = editMediaUploader
            ?? throw new ArgumentNullException(nameof(editMediaUploader));
    }

    /// <returns><c>false</c> if the user chose "Cancel", otherwise <c>true</c>.</returns>
    public async Task<bool> ConfirmIfNeededAsync(
        IEnumerable<PanelBaseViewModel> panels,
        MediaUploadBatchCloseKind kind)
    {
        ArgumentNullException.ThrowIfNull(panels);

        var candidates = GetCandidateEdits(panels);

        // With no candidates, no dialog is shown and the close proceeds.
        if (candidates.Count == 0)
        {
            SkipPerPanelUploadReminder = true;
            return true;
        }

        var yesToAll = await AskUploadConfirmation(
            candidates.Select(e => e.Data.Title).ToList());

        // A null result means Cancel, any button index other than 0 or 1, or a null result from
        // the dialog service; the flag is left unchanged.
        if (yesToAll is null)
            return false;

        if (yesToAll.Value)
        {
            // Uploads start one edit at a time, each awaited before the next.
            foreach (var edit in candidates)
                await _editMediaUploader.InitiateUpload(edit);

            // On shutdown, after starting the uploads, it reports false, the same result as
            // Cancel, and leaves the flag unchanged.
            if (kind == MediaUploadBatchCloseKind.ApplicationShutdown)
                return false;
        }

        SkipPerPanelUploadReminder = true;
        return true;
    }

    public void Clear()
    {
        SkipPerPanelUploadReminder = false;
    }

    /// <summary>
    /// Keeps user-closable DynamicPaneViewModel panels whose edit has a non-null Data.Id and keeps
    /// only the first edit per Id, so an edit shown in two panels is listed once. The reminder
    /// service then filters the rest. Example: panels A (id 1), B (id 1) and C (id 2) yield the
    /// edits of A and C before that filter.
    /// </summary>
    private List<CustomerEditState> GetCandidateEdits(
        IEnumerable<PanelBaseViewModel> panels)
        => panels
            .Where(p => p.CanUserClose)
            .OfType<DynamicPaneViewModel>()
            .Select(p => p.Edit)
            .Where(edit => edit?.Data?.Id is not null)
            .GroupBy(edit => edit.Data.Id)
            .Select(g => g.First())
            .Where(_mediaUploadReminder.ShouldRemindWhenClosing)
            .ToList();

    private async Task<bool?> AskUploadConfirmation(
        IReadOnlyList<string> editTitles)
    {
        // A single title gets Yes/No/Cancel buttons with the plain title. Several titles are
        // bulleted one per line with to-All buttons. In both cases index 0 maps to true and index
        // 1 to false.
        var button = editTitles.Count == 1
            ? await ShowDialog(
                "The following edit has media that is not uploaded to the cloud:" +
                $"{Environment.NewLine}{Environment.NewLine}{editTitles[0]}{Environment.NewLine}{Environment.NewLine}" +
                "Do you want to upload to the cloud?",
                ["Yes", "No", "Cancel"])
            : await ShowDialog(
                "The following edits have media that is not uploaded to the cloud:" +
                $"{Environment.NewLine}{Environment.NewLine}" +
                $"{string.Join(Environment.NewLine, editTitles.Select(t => "• " + t))}" +
                $"{Environment.NewLine}{Environment.NewLine}" +
                "Do you want to upload them to the cloud?",
                ["Yes to All", "No to All", "Cancel"]);

        return button switch
        {
            0 => true,
            1 => false,
            _ => null,
        };
    }

    private Task<int?> ShowDialog(string message, string[] buttons)
        => _dialogService.MessageBoxAsync(
            Strings.MediaUploadQuestionTitle,
            message,
            buttons);

}
