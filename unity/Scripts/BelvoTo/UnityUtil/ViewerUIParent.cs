using UnityEngine;

namespace BelvoTo.UnityUtil
{
    /// <summary>The scene's parent for viewer UI panels that were taken off their viewer.</summary>
    public class ViewerUIParent : MonoBehaviour
    {
        public static ViewerUIParent StaticInstance { get; private set; }

        private void Awake()
        {
            StaticInstance = this;
        }

        private void OnDestroy()
        {
            if (StaticInstance == this) StaticInstance = null;
        }
    }
}
