using BelvoTo.XRCore.Emulators;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Setup
{
    /// <summary>
    /// The desktop's navigation input: publishes the movement input state (whose lock the menus, dialogs and
    /// procedures hold), and places the player by the rig's movement controller.
    /// </summary>
    public class PcNavigationInput : NavigationInputBase
    {
        private readonly NavigationInputState _state = new NavigationInputState();

        public override void Init(CommonSetupScript commonSetup)
        {
            base.Init(commonSetup);
            _state.Publish();
        }

        private void OnDestroy()
        {
            _state.UnPublish();
        }

        public override void SetPlayerPlacement(Vector3 footPosition, Vector3 lookDirection)
        {
            var controller = FindObjectOfType<CoreMovementController>();
            if (controller == null)
            {
                return;
            }
            var level = new Vector3(lookDirection.x, 0f, lookDirection.z);
            var rotation = level.sqrMagnitude < 1e-6f ? controller.FootTransform.rotation : Quaternion.LookRotation(level.normalized, Vector3.up);
            controller.FootTransform.SetPositionAndRotation(footPosition, rotation);
        }
    }
}
