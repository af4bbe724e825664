namespace SynergyXR.ContentProcessingModule.ContentMetadata
{
    /// <summary>A space's environment is a model: its metadata is measured the same way.</summary>
    public class EnvironmentMetadata : ModelMetadata
    {
    }
}
