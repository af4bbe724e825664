using System.Collections.Generic;
using SynergyXR.ContentProcessingModule.ContentMetadata;

namespace BelvoTo.ContentSystem.Tags
{
    /// <summary>
    /// What is told about a workspace file besides its name: its title and description, where to
    /// read more, the memory its content takes once loaded, and how it was uploaded.
    /// </summary>
    public class CustomMetaData
    {
        public string Title;
        public string Description;
        public string InfoUrl;
        public long MemoryUsage;
        public List<string> UploadChoices;
        /// <summary>What was measured of a model file's content.</summary>
        public ModelMetadata ModelMetaData;
    }
}
