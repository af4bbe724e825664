/*
 * Abstract base for camera objects that caches its Transform and exposes overridable setters for
 * world position and look direction.
 */
using UnityEngine;

namespace Pelberia.Common.RemoteSupport
{
    public abstract class GenericCameraController : MonoBehaviour
    {
        protected Transform _cacheTransform;
        public Transform cacheTransform
        {
            get
            {
                // The lazy lookup covers callers that reach the transform before Awake has run.
                if (_cacheTransform == null)
                {
                    _cacheTransform = GetComponent<Transform>();
                }

                return _cacheTransform;
            }
        }

        protected virtual void Awake()
        {
            _cacheTransform = GetComponent<Transform>();
        }

        public virtual void SetLookDirection(Vector3 lookDirection)
        {
            // Vector3.up is used as the up reference, so the camera is kept without roll.
            cacheTransform.rotation = Quaternion.LookRotation(lookDirection, Vector3.up);
        }

        public virtual void SetPosition(Vector3 position)
        {
            cacheTransform.position = position;
        }
    }
}
