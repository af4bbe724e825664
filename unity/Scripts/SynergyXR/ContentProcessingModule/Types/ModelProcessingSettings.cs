namespace SynergyXR.ContentProcessingModule.Types
{
    /// <summary>
    /// How an imported model is processed: the largest texture side kept, the texture compression
    /// (KTX) and the mesh compression (Draco). The popup offers each array's values as buttons.
    /// </summary>
    public class ModelProcessingSettings
    {
        public enum KTXProcessingMode
        {
            None,
            ETC1S,
            UASTC,
        }

        public enum DracoProcessingMode
        {
            None,
            Draco,
        }

        public static readonly int[] TextureResolutionLimits = { 512, 1024, 2048, 4096 };
        public static readonly KTXProcessingMode[] KTXProcessingModes = { KTXProcessingMode.None, KTXProcessingMode.ETC1S, KTXProcessingMode.UASTC };
        public static readonly DracoProcessingMode[] DracoProcessingModes = { DracoProcessingMode.None, DracoProcessingMode.Draco };

        public int? TextureResolutionLimit;
        public KTXProcessingMode KTX;
        public DracoProcessingMode Draco;

        public static ModelProcessingSettings Default()
        {
            return new ModelProcessingSettings
            {
                TextureResolutionLimit = 2048,
                KTX = KTXProcessingMode.ETC1S,
                Draco = DracoProcessingMode.Draco,
            };
        }
    }
}
