/*
 * Describes an image file by title, name, extension, full path, length and an optional compression
 * threshold, and opens its content as a MemoryStream.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IImageFileInfo
    {
        string Title { get; }
        string Name { get; }
        string Extension { get; }
        string FullName { get; }
        long Length { get; }
        int? CompressionThresholdSizeInBytes { get; }

        MemoryStream OpenRead();
    }
}
