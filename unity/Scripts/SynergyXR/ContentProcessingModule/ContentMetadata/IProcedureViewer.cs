namespace SynergyXR.ContentProcessingModule.ContentMetadata
{
    /// <summary>
    /// A viewer showing a procedure, as the live procedure state holds it.
    /// </summary>
    public interface IProcedureViewer
    {
    }
}
