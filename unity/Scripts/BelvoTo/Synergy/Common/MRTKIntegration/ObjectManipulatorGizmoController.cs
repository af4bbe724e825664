using BelvoTo.ContentSystem.Viewers;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    /// <summary>
    /// Sits on the move/rotate gizmo that ObjectManipulatorGizmo spawns beside a viewer: knows the
    /// viewer it manipulates (so a hit on the gizmo counts as a hit on that viewer) and shows or
    /// hides the gizmo.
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
