namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>The viewer root of the common content kinds (models, images, videos, documents, procedures).</summary>
    public class CommonViewerRoot : ViewerRoot
    {
    }
}
