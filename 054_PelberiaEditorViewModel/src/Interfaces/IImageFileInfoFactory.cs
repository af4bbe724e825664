/*
 * Creates image file info from a title, a FileInfo and an optional compression threshold.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IImageFileInfoFactory
    {
        IImageFileInfo CreateImageFileInfo(string title, FileInfo fileInfo, int? compressionThresholdSizeInBytes);
    }
}
