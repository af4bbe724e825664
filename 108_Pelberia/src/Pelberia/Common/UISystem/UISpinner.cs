/*
 * Spins its RectTransform about Z at _rotationSpeed degrees per second, scaled by frame time. When
 * a CanvasGroup is found on it or a parent, it spins only while that group's alpha is exactly 1,
 * so it stays still during a fade.
 */
using UnityEngine;

namespace Pelberia.Common.UISystem
{
    public class UISpinner : MonoBehaviour
    {
        [SerializeField]
        private float _rotationSpeed = 200;

        private RectTransform _rectComponent;
        private CanvasGroup _canvasGroup;

        private void Start()
        {
            _rectComponent = GetComponent<RectTransform>();
            _canvasGroup = GetComponentInParent<CanvasGroup>();
        }

        private void Update()
        {
            if(_canvasGroup == null || _canvasGroup != null && _canvasGroup.alpha.Equals(1))
                _rectComponent.Rotate(0f, 0f, _rotationSpeed * Time.deltaTime);
        }
    }
}
