using UnityEngine;
using UnityEngine.EventSystems;

namespace Common.Avatar.Scripts
{
    /// <summary>
    /// Moves this handle around the colour wheel's centre, clamping it to a circle of radius 256
    /// scaled by the wheel's lossy X scale. At scale 0.5 the limit is 128 units.
    /// </summary>
    public class ColorPickerDragHandler : MonoBehaviour, IDragHandler
    {
        public RectTransform colorWheelRectTransform;

        private Vector2 centerPosition;

        private void Start()
        {
            // Read once, so the centre is not updated if the wheel moves after Start.
            centerPosition = colorWheelRectTransform.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Get the pointer position
            Vector2 pointerPosition = eventData.position;

            // Calculate the distance from the center
            Vector2 offsetFromCenter = pointerPosition - centerPosition;

            // Check if the pointer is within the color wheel boundaries
            float maxDistance = 256 * colorWheelRectTransform.lossyScale.x; // Adjust based on your color wheel size

            // A pointer outside the radius is pulled back onto the rim along the same direction.
            if (offsetFromCenter.magnitude > maxDistance)
            {
                // Constrain the pointer position to the color wheel circumference
                pointerPosition = centerPosition + offsetFromCenter.normalized * maxDistance;
            }

            // Update the position of the color picker handle
            transform.position = pointerPosition;
        }
    }
}
