using System.Collections.Generic;

namespace SynergyXR.ContentProcessingModule.ContentMetadata
{
    public class ModelMetadata : Metadata
    {
        public int TriangleCount;
        public int DrawCallCount;
        public int InstanceCount;
        public int MorphTargetCount;
        /// <summary>The textures the model carries.</summary>
        public List<ImageMetadata> Textures = new List<ImageMetadata>();
        /// <summary>The names of the model's animations.</summary>
        public List<string> Animations = new List<string>();
        /// <summary>The box the model's meshes take, where the file tells it.</summary>
        public UnityEngine.Bounds? Bounds;
    }
}
