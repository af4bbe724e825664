using UnityEngine;

namespace Pelberia.Common.UI
{
    /// <summary>
    /// The mouse wheel's scroll this frame in web page pixels (down the page is positive), which
    /// the web browser on the same object passes to its web view on desktops.
    /// </summary>
    public class WebBrowserMouseWheelScrollHandler : MonoBehaviour
    {
        [SerializeField, Tooltip("Pixels the page moves per wheel step.")]
        private float _pixelsPerStep = 40f;

        public float Delta => -Input.mouseScrollDelta.y * _pixelsPerStep;
    }
}
