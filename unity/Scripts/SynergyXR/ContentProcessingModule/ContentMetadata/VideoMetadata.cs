namespace SynergyXR.ContentProcessingModule.ContentMetadata
{
    public class VideoMetadata : Metadata
    {
        public int Width;
        public int Height;
        public double Duration;
    }
}
