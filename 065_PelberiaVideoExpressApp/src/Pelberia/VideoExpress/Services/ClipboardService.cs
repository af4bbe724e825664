/*
 * Copies text to the clipboard supplied at construction, and rejects a null clipboard.
 */
namespace Pelberia.VideoExpress.Services;

using System;
using Avalonia.Input.Platform;

internal sealed class ClipboardService : IClipboardService
{
    private readonly IClipboard _clipboard;

    public ClipboardService(IClipboard clipboard)
    {
        if(clipboard == null)
        {
            throw new ArgumentNullException(nameof(clipboard));
        }
        _clipboard = clipboard;
    }

    /// <summary>
    /// Returns without waiting for the asynchronous write.
    /// </summary>
    public void CopyToClipboard(string text) => _clipboard.SetTextAsync(text);
}
