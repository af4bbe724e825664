/*
 * Pixel size read from a PNG or JPEG header.
 */
namespace SynergyXR.ContentProcessingModule.ContentMetadata
{
    public class ImageMetadata : Metadata
    {
        public int Width;
        public int Height;
    }
}
