/*
 * Read-only canvas settings: a SkiaSharp background color and whether hotkey display is on.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
public interface ITaggingCanvas
{
    SKColor BackgroundColor { get; }

    bool IsDisplayHotkeyEnabled { get; }
}
