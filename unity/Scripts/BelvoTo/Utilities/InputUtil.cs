using System;
using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// The primary pointer, touch or mouse alike: its phase and screen position, and click events (OnClickStart
    /// when it goes down, OnClick when it comes up) with the position.
    /// </summary>
    public class InputUtil : MonoSingleton<InputUtil>
    {
        public event Action<Vector2> OnClickStart;
        public event Action<Vector2> OnClick;

        /// <summary>The phase of the touch at index, or of the left mouse button; null when neither is in use.</summary>
        public static TouchPhase? GetInputState(int index = 0)
        {
            if (Input.touchCount > index)
            {
                return Input.touches[index].phase;
            }
            if (Input.GetMouseButtonDown(0)) return TouchPhase.Began;
            if (Input.GetMouseButtonUp(0)) return TouchPhase.Ended;
            if (Input.GetMouseButton(0)) return TouchPhase.Stationary;
            return null;
        }

        public static Vector2 GetInputPosition()
        {
            if (Input.touchCount > 0)
            {
                return Input.touches[0].position;
            }
            return Input.mousePosition;
        }

        private void Update()
        {
            switch (GetInputState())
            {
                case TouchPhase.Began:
                    OnClickStart?.Invoke(GetInputPosition());
                    break;
                case TouchPhase.Ended:
                    OnClick?.Invoke(GetInputPosition());
                    break;
            }
        }
    }
}
