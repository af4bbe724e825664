/*
 * Extends the drag target with icon hints chosen by the type of the tracker's parent value; for
 * example, the mesh icon shows under material or image configuration actions.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class TransformReferenceDragTargetWithIconHints : TransformReferenceDragTarget
    {
        [SerializeField]
        private GameObject _meshIcon;
        [SerializeField]
        private GameObject _colliderIcon;
        [SerializeField]
        private GameObject _animationIcon;
        [SerializeField]
        private GameObject _videoIcon;
        [SerializeField]
        private GameObject _equipIcon;

        public override void SetTarget(JsonEditor.TypeInstanceTracker tracker)
        {
            base.SetTarget(tracker);

            // A tracker without a parent gives null, which matches no type, so all five icons are
            // hidden.
            object parent = tracker.Parent?.Value;

            _meshIcon.SetActive(parent is MaterialConfigurationAction || parent is ImageConfigurationAction);
            _colliderIcon.SetActive(parent is MoveInsideAreaOperation || parent is ObjectCollisionOperation);
            _animationIcon.SetActive(parent is AnimationConfigurationAction);
            _videoIcon.SetActive(parent is PlayVideoConfigurationAction);
            _equipIcon.SetActive(parent is EquipConfigurationAction);
        }
    }
}
