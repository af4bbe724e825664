namespace BelvoTo.ContentSystem
{
    /// <summary>A procedure viewer's setup: whether it was playing and how its panel, language and modes were set.</summary>
    public class ProcedureViewerSetup : ContentViewerSetup
    {
        public bool Started;
        public bool PanelVisible = true;
        public string Language;
        public bool GuidanceEnabled = true;
        public bool JumpEnabled = true;
        public float Volume = 1f;
    }
}
