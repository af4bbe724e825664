using BelvoTo.ContentSystem.Viewers;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    /// <summary>
    /// The gizmo spawned beside a viewer to move it: it knows the viewer it works on (so a hit on
    /// the gizmo counts as a hit on the viewer) and is shown or hidden as a whole.
    /// </summary>
    public class ObjectManipulatorGizmoController : MonoBehaviour
    {
        public ViewerRoot ViewerRoot { get; private set; }

        public void Initialize(ViewerRoot viewerRoot)
        {
            ViewerRoot = viewerRoot;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
