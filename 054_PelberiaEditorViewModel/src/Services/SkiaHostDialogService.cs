/*
 * Adapts the editor's dialog service to the platform dialog interface of the Skia controls. File
 * browsing is limited to jpg, jpeg, png and webp images, and message boxes are passed straight
 * through.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Services;

public class SkiaHostDialogService : IPlatformDialogService
{
    private readonly IDialogService _dialogService;

    public SkiaHostDialogService(IDialogService dialogService)
    {
        _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
    }

    public async Task<string> BrowseFile(string initialDirectory)
    {
        var fileInfo = await _dialogService.OpenFileDialogAsync("Image Files(*.jpg;*.jpeg;*.png;*.webp)|*.jpg;*.jpeg;*.png;*.webp", initialDirectory);
        // Returns null when the dialog gives back no file.
        return fileInfo?.FullName;
    }

    public void MessageBox(string header, string content)
    {
        _dialogService.MessageBox(header, content);
    }

    public void MessageBox(string header, string content, string[] buttons, Action<int?> onClosed = null, bool isModal = false)
    {
        // Null is passed for the single extra argument of the underlying call, between onClosed
        // and isModal.
        _dialogService.MessageBox(header, content, buttons, onClosed, null, isModal);
    }
}
