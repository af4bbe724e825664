using BelvoTo.Utilities;

namespace BelvoTo.ModelImportExport
{
    /// <summary>The one model importer and exporter of the app.</summary>
    public class ModelImportExportSingleton : MonoSingleton<ModelImportExportSingleton>
    {
        public AbstractModelImportExport Importer { get; } = new GltfModelImporter();
    }
}
