/*
 * Asks ColliderVoxelizer for box colliders for its GameObject at the serialized cell size, keeps
 * the returned colliders, and can destroy them again.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{

    public class TestColliderVoxelizer : MonoBehaviour
    {
        [SerializeField]
        private float _cellSize = 0.5f;
        private ColliderVoxelizer _colliderVoxelizer;
        private BoxCollider[] _colliders;

        private void Start()
        {
            _colliderVoxelizer = new ColliderVoxelizer();
        }

        private void OnDestroy()
        {
            // Drops the references only; the collider objects are not destroyed here.
            _colliders = null;
        }

        /// <summary>
        /// Being async void, this cannot be awaited by the caller, and _colliders is set only once
        /// the voxelizer's task completes.
        /// </summary>
        public async void GetColliders()
        {
            if (_colliderVoxelizer == null)
            {
                _colliderVoxelizer = new ColliderVoxelizer();
            }

            _colliders = await _colliderVoxelizer.GetColliders(gameObject, _cellSize);
        }

        public void RemoveColliders()
        {
            if (_colliders == null || _colliders.Length == 0)
            {
                return;
            }

            // Destroys every collider's GameObject and clears the array.
            foreach (BoxCollider boxCollider in _colliders)
            {
                if (boxCollider != null)
                {
                    // Removes each collider's whole GameObject, not just the component.
                    DestroyImmediate(boxCollider.gameObject);
                }
            }

            _colliders = null;
        }
    }
}
