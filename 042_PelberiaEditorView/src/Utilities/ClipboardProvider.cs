/*
 * Wraps an Avalonia clipboard for text, images and file lists, and works out which clipboard to
 * use on every call through TryResolveClipboard. When no clipboard can be found, the setters
 * return silently, the getters return null and the Has checks return false. Only the two setters
 * catch exceptions, and they log a warning instead of throwing. The getters and Has checks let
 * failures reach the caller.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Media.Imaging;
using Serilog;
using Pelberia.Client;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Editor.View.Utilities;

public class ClipboardProvider : IClipboardProvider
{
    private IClipboard? _clipboard;

    public ClipboardProvider(IClipboard? clipboard = null)
    {
        _clipboard = clipboard;
    }

    /// <summary>
    /// Prefers the injected clipboard and otherwise asks Application.Current's MainWindow() on each
    /// call, so a window created after construction is still picked up; returns false when neither
    /// exists.
    /// </summary>
    private bool TryResolveClipboard(out IClipboard? resolvedClipboard)
    {
        resolvedClipboard = _clipboard ?? Application.Current?.MainWindow()?.Clipboard;
        return resolvedClipboard != null;
    }

    public async Task SetClipboard(string content)
    {
        try
        {
            if (!TryResolveClipboard(out var currentClipboard))
                return;

            await currentClipboard!.SetTextAsync(content);
        }
        catch (Exception ex)
        {
            // The text itself is written into the log entry.
            Log.Warning(ex, "Failed to set {Content} to clipboard", content);
        }
    }

    public async Task SetClipboardImage(byte[] image)
    {
        try
        {
            if (!TryResolveClipboard(out var currentClipboard))
                return;

            using var stream = new MemoryStream(image);
            // The bytes must decode as an image; if they do not, the error lands in the catch
            // below and is only logged.
            var bitmap = new Bitmap(stream);
            await currentClipboard!.SetBitmapAsync(bitmap);
        }
        catch (Exception ex)
        {
            Log.Logger.Warning(ex, "Failed to set Image to clipboard");
        }
    }

    public async Task<byte[]?> GetClipboardImage()
    {
        if (!TryResolveClipboard(out var currentClipboard))
            return null;

        using var bitmap = await currentClipboard!.TryGetBitmapAsync();
        if (bitmap == null)
            return null;

        using var stream = new MemoryStream();
        // Re-encodes the clipboard bitmap into memory so the caller gets a plain byte array.
        bitmap.Save(stream);
        return stream.ToArray();
    }

    public async Task<bool> HasClipboardImage()
    {
        if (!TryResolveClipboard(out var currentClipboard))
            return false;

        var dataFormat = await currentClipboard!.GetDataFormatsAsync();
        return dataFormat.Contains(DataFormat.Bitmap);
    }

    public async Task<string[]?> GetClipboardFiles()
    {
        if (!TryResolveClipboard(out var currentClipboard))
            return null;

        var storageItems = await currentClipboard!.TryGetFilesAsync();
        // Uses the URI's LocalPath, which gives the unescaped local file path; null
        // when the clipboard holds no files.
        return storageItems?.Select(f => f.Path.LocalPath).ToArray();
    }

    public async Task<bool> HasClipboardFiles()
    {
        if (!TryResolveClipboard(out var currentClipboard))
            return false;

        var dataFormat = await currentClipboard!.GetDataFormatsAsync();
        return dataFormat.Contains(DataFormat.File);
    }
}
