using System.Collections.Generic;

namespace SynergyXR.ContentProcessingModule.ContentMetadata
{
    /// <summary>
    /// A procedure's totals over the content it uses, with the metadata of each file.
    /// </summary>
    public class ProcedureMetadata : Metadata
    {
        public string ProcedureVersion;
        public int TotalSteps;
        public int UniqueFiles;
        public int TotalTriangles;
        public int TotalDrawCalls;
        public int TotalInstances;
        public List<ModelMetadata> Models = new List<ModelMetadata>();
        public List<ImageMetadata> Images = new List<ImageMetadata>();
        public List<VideoMetadata> Videos = new List<VideoMetadata>();
        public List<AudioMetadata> Audio = new List<AudioMetadata>();
    }
}
