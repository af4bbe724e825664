using BelvoTo.Utilities;
using UnityEngine;

namespace BelvoTo.XRCore.Teleport
{
    /// <summary>
    /// The teleport arc of a hand: aimed at the floor it shows where the user would land, and
    /// released there it teleports them. Only surfaces on the teleport layers are valid targets.
    /// </summary>
    public class Teleport : MonoBehaviour
    {
        [SerializeField] private GameObject _arcVisual;
        [SerializeField] private LayerMask _teleportLayers = ~0;
        [SerializeField, Tooltip("Steepest floor, in degrees, the user may land on.")] private float _maxSlope = 30f;

        public bool IsArcActive { get; private set; }

        /// <summary>The landing point the arc currently shows, when it hits a valid floor.</summary>
        public Vector3? Target { get; private set; }

        /// <summary>Starts aiming: the arc shows, and menus hear that a teleport ray is active.</summary>
        public void ActivateTeleportArc()
        {
            IsArcActive = true;
            Target = null;
            if (_arcVisual != null)
            {
                _arcVisual.SetActive(true);
            }
            MonoSingleton<TeleportManager>.Instance.RayActivated();
        }

        /// <summary>Aims the arc from the hand along the direction; a hit on a level enough teleport surface becomes the target.</summary>
        public bool Aim(Vector3 origin, Vector3 direction)
        {
            Target = null;
            if (!IsArcActive)
            {
                return false;
            }
            if (Physics.Raycast(origin, direction, out var hit, 30f, _teleportLayers) && Vector3.Angle(hit.normal, Vector3.up) <= _maxSlope)
            {
                Target = hit.point;
            }
            return Target.HasValue;
        }

        /// <summary>Lets go of the arc: the user lands on the target, if the arc had one.</summary>
        public void Release()
        {
            if (IsArcActive && Target.HasValue)
            {
                var head = Camera.main != null ? Camera.main.transform.forward : Vector3.forward;
                MonoSingleton<TeleportManager>.Instance.TeleportAction(Target.Value, head, false);
            }
            DeactivateTeleportArc();
        }

        /// <summary>Hides the arc without teleporting.</summary>
        public void DeactivateTeleportArc()
        {
            IsArcActive = false;
            Target = null;
            if (_arcVisual != null)
            {
                _arcVisual.SetActive(false);
            }
        }
    }
}
