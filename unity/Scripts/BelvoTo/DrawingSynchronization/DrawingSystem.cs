using UnityEngine;

namespace BelvoTo.DrawingSynchronization
{
    /// <summary>The 3D drawing tool's system; the setup starts it once the scene's managers exist.</summary>
    public class DrawingSystem : MonoBehaviour
    {
        public bool IsInitialized { get; private set; }

        public void Init()
        {
            IsInitialized = true;
        }
    }
}
