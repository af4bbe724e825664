using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Physics;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using Synergy.SynergyAppState;
using Synergy.StateManager;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    /// <summary>
    /// Improves the ScreenSpaceMousePointer to hide and confine the cursor while the secondary mouse button is held to rotate the camera around.
    /// </summary>
    public class MRTK_ImprovedSceenSpaceMousePointer : ScreenSpaceMousePointer
    {
        private const int SecondaryMouseButton = 1;
        private HoverLight _hoverLight;
        private static bool _disableInteraction = false;
        private static bool _hidingMouse;
        /// <summary>
        /// Reports the main camera position as the pointer origin; this needs Camera.main to exist.
        /// </summary>
        public override Vector3 Position => Camera.main.transform.position;
        private static bool HidingMouse
        {
            get
            {
                return _hidingMouse;
            }

            set
            {
                _hidingMouse = value;
            }
        }
        private PlatformState _platformState;
        protected override void Start()
        {
            base.Start();
            _hoverLight = GetComponentInChildren<HoverLight>();
            // _platformState stays null until the singleton exists, and until then the macOS check
            // below never skips hiding.
            SynergyStateManager.WaitForSingleton<PlatformState>(this,
                () =>
                {
                    _platformState = SynergyStateManager.GetSingleton<PlatformState>(false);
                }
                );
        }

        private void Update()
        {
            // If Mouse Up then we are done cursor hiding
            if (Input.GetMouseButtonUp(SecondaryMouseButton))
            {
                HidingMouse = false;
                Cursor.visible = !HidingMouse;
                Cursor.lockState = CursorLockMode.None;
                SetHoverLightActive(Cursor.visible);
                return;
            }
            // Mouse down, or still down, and we are hiding the cursor
            else if (Input.GetMouseButton(SecondaryMouseButton))
            {
                // if Platform is macOS then no deal.  We just use mouse down
                if (_platformState != null && _platformState.IsMac.Value == true)
                {
                    return;
                }
                HidingMouse = true;
                Cursor.visible = !HidingMouse;
                Cursor.lockState = CursorLockMode.Confined;
                SetHoverLightActive(Cursor.visible);
            }
        }

        private void SetHoverLightActive(bool active)
        {
            if (_hoverLight != null)
            {
                _hoverLight.enabled = active;
            }
        }

        public static bool SynergyDisableInteraction { get => _disableInteraction; set => _disableInteraction = value; }
        public override bool IsInteractionEnabled
        {
            get
            {
                // The static flag disables interaction for all instances, on top of the base class
                // rules.
                return SynergyDisableInteraction == false && base.IsInteractionEnabled;
            }
        }

        protected override void SetVisibility(bool visible)
        {
            // Keep it not visible and lock the cursor if we are right mouse dragging
            if (HidingMouse)
            {
                visible = false;
                Cursor.lockState = CursorLockMode.Confined;
            }
            else
            {
                // Unlock the cursor
                Cursor.lockState = CursorLockMode.None;
            }
            base.SetVisibility(visible);
        }
    }
}
