/*
 * Abstracts host dialogs: an async file browse that may return null, and message boxes that can
 * take buttons and a close callback.
 */
namespace Pelberia.Client.Controls.Skia.ViewModels;

public interface IPlatformDialogService
{
    Task<string?> BrowseFile(string initialDirectory);
    void MessageBox(string header, string content);
    void MessageBox(string header, string content, string[] buttons, Action<int?>? onClosed = null,
        bool isModal = false);
}
