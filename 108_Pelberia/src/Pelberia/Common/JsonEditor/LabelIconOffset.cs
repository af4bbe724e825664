/*
 * Sets the label's lower-left offset to _onPosition while this component is enabled and back to
 * _offPosition when disabled, so toggling it shifts the label.
 */
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    public class LabelIconOffset : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _label;

        [SerializeField]
        private Vector2 _offPosition;

        [SerializeField]
        private Vector2 _onPosition;

        private void OnEnable()
        {
            _label.offsetMin = _onPosition;
        }

        private void OnDisable()
        {
            _label.offsetMin = _offPosition;
        }
    }
}
