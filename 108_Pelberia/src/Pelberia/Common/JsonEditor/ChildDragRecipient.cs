using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    /**
     * This is meant to catch the drag and drop operations somewhat before/above the ValueActionItems
     * so we have a larger area to work with than the value actionitem
     * Addtionally, this allows for a drop behind the last element of a list (with the drag/placeholder considering only this gameobject's rectangle)
     * (i.e.: we need this so we can drop behind the last item of a dragging operation)
     */
    public class ChildDragRecipient : MonoBehaviour, IDragPlaceHolder, IDragRecipient
    {
        // indicator for drop target
        [SerializeField]
        private GameObject _dragTargetIndicator;

        /// <summary>
        /// The detection rectangle is this object's own RectTransform, which is set in Awake.
        /// </summary>
        private RectTransform _rect;
        private TypeInstanceTracker _tracker;
        private DisplayBase _displayBase;

        /// <summary>
        /// Convenience method for accessing child's window
        /// -> same as "_tracker.Window"
        /// </summary>
        public JsonWindow Window => _tracker?.Window;
        
        protected virtual void Awake()
        {
            // _rect is the rectangle used for drag/drop detection
            _rect = transform as RectTransform;
        }

        public virtual void SetTarget(TypeInstanceTracker tracker)
        {
            // The indicator is hidden when the target changes so a stale highlight does not
            // remain.
            if (_tracker != tracker)
            {
                _dragTargetIndicator?.SetActive(false);
            }

            this._tracker = tracker;
        }

        public virtual IDragRecipient GetDragRecipient(TypeInstanceTracker payload)
        {
            if (IsTypeSupported(payload.DisplayType))
            {
                return this;
            }

            // don't drop here
            Debug.Log("DragRecipient " + name + " does not support " + payload.DisplayType);
            return null;
        }

        public virtual IDragPlaceHolder GetDragPlaceHolder(TypeInstanceTracker payload, float dragOverVerticalFactor)
        {
            if (IsTypeSupported(payload.DisplayType))
            {
                // The drop indicator is shown only for supported payload types.
                _dragTargetIndicator?.SetActive(true);
                return this;
            }

            return null;
        }

        public string GetName()
        {
            return name;
        }

        public void RemoveTemporaryDragRecipient()
        {
            _dragTargetIndicator?.SetActive(false);
        }

        protected virtual bool IsTypeSupported(System.Type type)
        {
            // By default no type is accepted, so subclasses must override this to act as a drop
            // zone.
            return false;
        }

        public void ApplyDrag(TypeInstanceTracker dragged)
        {
            // hide indicator
            _dragTargetIndicator?.SetActive(false);
            ApplyDrag(dragged, _tracker);
        }

        protected virtual void ApplyDrag(TypeInstanceTracker dragged, TypeInstanceTracker target)
        {
            
        }

        public bool Hit(Vector3 point)
        {
            // The world point is converted into local space because rect is given in local
            // coordinates.
            var transformPoint = _rect.InverseTransformPoint(point);
            return _rect.rect.Contains(transformPoint);
        }
    }
}
