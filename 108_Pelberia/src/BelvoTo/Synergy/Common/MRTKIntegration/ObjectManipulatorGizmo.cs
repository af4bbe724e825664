/*
 * Shows and hides a manipulation gizmo for the viewer on the same GameObject, and creates it the
 * first time it is enabled. Awake caches the ViewerRoot, fetches the shared anchor alignment state
 * asynchronously, and subscribes so that a PendingDisable alignment hides the gizmo. Toggle routes
 * to enable or disable. Enabling is refused while alignment is pending disable, when there is no
 * ViewerRoot, or on platforms where interaction is off. The gizmo is instantiated beside the
 * viewer, handed the viewer through its controller, and destroyed with this component.
 */
using Microsoft.MixedReality.Toolkit;
using Pelberia.Common;
using Pelberia.Common.Setup;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class ObjectManipulatorGizmo : MonoBehaviour
    {
        [SerializeField]
        private GameObject _gizmoPrefab;

        [SerializeField]
        private GameObject _miniGizmo;
        
        /// <summary>
        /// Holds whichever prefab SelectGizmoType chose; it is read only when instantiating.
        /// </summary>
        private GameObject _selectedGizmoType;
        private GameObject _gizmoGameObject;
        public ObjectManipulatorGizmoController ObjectManipulatorGizmoController { get; private set; }
        private ViewerRoot _viewerRoot;
        private AnchorAlignmentState _alignmentState;

        /// <summary>
        /// Until the await completes, _alignmentState is null and no subscription exists, so an
        /// early Toggle(true) skips the PendingDisable check.
        /// </summary>
        private async void Awake()
        {
            _viewerRoot = GetComponent<ViewerRoot>();
            _alignmentState = await SynergyStateManager.GetSingletonAsync<AnchorAlignmentState>(this);
            SynergyStateManager.Subscribe<ObjectManipulatorGizmo>(this, AlignmentStateChange, _alignmentState.AlignmentState);
        }
        
        private void OnDestroy()
        {
            if (_gizmoGameObject != null)
            {
                Destroy(_gizmoGameObject);
                _gizmoGameObject = null;
            }
            
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        public void Toggle(bool enabled)
        {
            if (enabled)
            {
                EnableGizmo();
                return;
            }
            
            DisableGizmo();
        }
        
        private void EnableGizmo()
        {
            if (_alignmentState != null && _alignmentState.AlignmentState.Value == AnchorAlignmentState.EAlignmentState.PendingDisable)
            {
                return;
            }
            
            if (_viewerRoot == null)
            {
                return;
            }
            
            if (!IsGizmoInteractionEnabled())
            {
                return;
            }
            
            if (_gizmoGameObject == null)
            {
                CreateGizmoGameObject();
            }
            
            // On platforms without bounding-box handles (Default, Desktop, DesktopVr and any
            // unlisted type), a ScaleSnappingConstraint is ensured on the viewer. On uIOS, Android
            // and Vision it is not added.
            if (!IsBoundingBoxHandlesEnabled())
            {
                _viewerRoot.EnsureComponent<ScaleSnappingConstraint>();
            }
            
            // Reached only after CreateGizmoGameObject has run at least once, so the controller
            // property is set here.
            ObjectManipulatorGizmoController.Show();
        }

        private void DisableGizmo()
        {
            // Null-conditional because disabling, including from an alignment change, can happen
            // before any gizmo was created.
            ObjectManipulatorGizmoController?.Hide();
        }

        private void CreateGizmoGameObject()
        {
            SelectGizmoType();
            
            // Parented to the viewer's parent, so the gizmo is a sibling of the viewer rather than
            // its child.
            _gizmoGameObject = Instantiate(_selectedGizmoType, _viewerRoot.transform.parent);
            ObjectManipulatorGizmoController = _gizmoGameObject.GetComponent<ObjectManipulatorGizmoController>();
            ObjectManipulatorGizmoController.Initialize(_viewerRoot);
            // The instance is deactivated right after Initialize; making it visible is left to the
            // controller's Show.
            _gizmoGameObject.SetActive(false);
        }

        private void SelectGizmoType()
        {
            // TREEHOUSE content gets the mini gizmo, and every other content type gets the full
            // prefab.
            if (_viewerRoot.GetContentType() == ContentType.TREEHOUSE)
            {
                _selectedGizmoType = _miniGizmo;
            }
            else
            {
                _selectedGizmoType = _gizmoPrefab;
            }
        }

        private void AlignmentStateChange()
        {
            if (_alignmentState.AlignmentState.Value == AnchorAlignmentState.EAlignmentState.PendingDisable)
            {
                DisableGizmo();
            }
        }
        
        /// <summary>
        /// Default, uIOS, Android and Vision allow interaction. Desktop, DesktopVr and any other
        /// type allow it only when IsVisionOS is set.
        /// </summary>
        public static bool IsGizmoInteractionEnabled()
        {
            PlatformState.Type platformType = PlatformSpecificSetup.Instance.PlatformType;

            switch (platformType)
            {
                case PlatformState.Type.Default:
                case PlatformState.Type.uIOS:
                case PlatformState.Type.Android:
                case PlatformState.Type.Vision:
                    return true;
                
                //Disable for desktop/desktop vr.
                case PlatformState.Type.Desktop:
                case PlatformState.Type.DesktopVr:
                default:
                    //However we do still enable the interaction for desktop app in visionOS (It is more like a remote session in terms of the way it is set up)
                    if (PlatformSpecificSetup.State.IsVisionOS)
                    {
                        return true;
                    }
                    
                    return false;
            }
        }
        
        /// <summary>
        /// Unlike the interaction check, Default returns false here, so on Default the gizmo is
        /// enabled but the scale snapping constraint is still added.
        /// </summary>
        public static bool IsBoundingBoxHandlesEnabled()
        {
            PlatformState.Type platformType = PlatformSpecificSetup.Instance.PlatformType;

            switch (platformType)
            {
                case PlatformState.Type.uIOS:
                case PlatformState.Type.Android:
                case PlatformState.Type.Vision:
                    return true;
                
                default:
                    return false;
            }
        }
    }
}
