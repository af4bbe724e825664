/*
 * Adds no fields; the memory estimate is the file size.
 */
namespace SynergyXR.ContentProcessingModule.ContentMetadata
{
    public class DocumentMetadata : Metadata
    {
    }
}
