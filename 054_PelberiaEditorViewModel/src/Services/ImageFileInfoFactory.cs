/*
 * Builds the import-slide dialog's nested image-file wrapper from a title, a file and an optional
 * compression threshold in bytes.
 */
using System.IO;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Services;

public class ImageFileInfoFactory : IImageFileInfoFactory
{
    public IImageFileInfo CreateImageFileInfo(string title, FileInfo fileInfo, int? compressionThresholdSizeInBytes) => new ImportSlideDialogViewModel.ImageFileInfoWrapper(title, fileInfo, compressionThresholdSizeInBytes);
}
