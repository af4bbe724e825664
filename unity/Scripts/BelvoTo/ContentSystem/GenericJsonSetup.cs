namespace BelvoTo.ContentSystem
{
    /// <summary>The setup older spaces keep for a viewer of a JSON file (a procedure before its viewer had its own).</summary>
    public class GenericJsonSetup : ContentViewerSetup
    {
    }
}
