using Pelberia.Data;
using Pelberia.Editor.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Resources;

namespace Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose;

/// <summary>
/// Asks, when an edit whose media is not in the cloud is closed, published or shared by URL,
/// whether to upload that media, and starts the upload on "Yes".
/// </summary>
public class EditMediaUploadReminder(IEditMediaUploader editMediaUploader, IDialogService dialogService) : IEditMediaUploadReminder
{
    public bool ShouldRemindWhenClosing(CustomerEditState edit) => editMediaUploader.HasAssetsToConvertOrUpload(edit);

    public Task RemindAndUploadWhenClosing(CustomerEditState edit) => RemindAndUpload(edit, edit.Data.Title, false);

    /// <summary>
    /// Null when the user cancels, which stops the publishing; true or false for Yes or No, and
    /// false with no question when all media is in the cloud.
    /// </summary>
    public Task<bool?> RemindAndUploadWhenPublishing(CustomerEditState editState) => RemindAndUpload(editState, editState.Data.Title, true);

    public Task RemindAndUploadWhenSharingUrl(CustomerEditState edit, string title) => RemindAndUpload(edit, title, false);

    private async Task<bool?> RemindAndUpload(CustomerEditState edit, string title, bool canCancel)
    {
        if (!editMediaUploader.HasAssetsToConvertOrUpload(edit))
        {
            return false;
        }

        var button = await dialogService.MessageBoxAsync(Strings.MediaUploadQuestionTitle,
            "The following edit has media that is not uploaded to the cloud:" +
            $"{Environment.NewLine}{Environment.NewLine}{title}{Environment.NewLine}{Environment.NewLine}" +
            "Do you want to upload to the cloud?",
            canCancel ? ["Yes", "No", "Cancel"] : ["Yes", "No"]);

        if (button == 0)
        {
            await editMediaUploader.InitiateUpload(edit);
            return true;
        }

        return button == 1 || !canCancel ? false : null;
    }
}
