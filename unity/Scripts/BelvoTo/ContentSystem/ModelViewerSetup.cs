namespace BelvoTo.ContentSystem
{
    /// <summary>A model viewer's setup: with the state of its layers (which parts are shown), packed.</summary>
    public class ModelViewerSetup : ContentViewerSetup
    {
        public byte[] ModelLayerModel;
    }
}
