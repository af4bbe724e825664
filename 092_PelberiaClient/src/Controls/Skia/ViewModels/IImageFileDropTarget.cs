/*
 * Vets a list of dropped file names, then accepts one file at an SKPoint location.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public interface IImageFileDropTarget
{
    bool CanAcceptImageFileDrop(IReadOnlyList<string> fileNames);

    Task AcceptImageFileDrop(string fileName, SKPoint location);
}
