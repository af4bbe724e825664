/*
 * Audio metadata; the generator sets only sizes, leaving Duration zero.
 */
namespace SynergyXR.ContentProcessingModule.ContentMetadata
{
    public class AudioMetadata : Metadata
    {
        public double Duration;
    }
}
