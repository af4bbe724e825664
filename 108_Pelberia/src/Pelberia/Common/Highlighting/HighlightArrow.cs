/*
 * Shows a bobbing arrow above a highlighted object that turns to face away from the user's head
 * and grows with horizontal distance. Setup must run first: it stores the head transform, settings
 * and renderer that LateUpdate and SetPosition read, applies the base scale and starts an endless
 * up-and-down tween on the arrow child. SetPosition places the arrow above the target bounds, Show
 * and Hide toggle only the arrow's mesh renderer, and OnDestroy stops the tween.
 */
using DG.Tweening;
using UnityEngine;
using BelvoTo.XRCore;
using Pelberia.Common.Procedures;
using BelvoTo.Utilities;

namespace Pelberia.Common.Highlighting
{
    public class HighlightArrow : MonoBehaviour, IHighlightPlacementIndicator
    {
        [SerializeField] private float _heightOffset;
        [SerializeField] private float _tweenAmount;
        [SerializeField] private float _tweenDuration;
        [SerializeField] private Transform _arrowTransform;
        [SerializeField] private float _standardScale = 0.75f;
        [SerializeField] private float _minDistanceScale = 1.0f;
        [SerializeField] private float _maxDistanceScale = 5.0f;
        
        public GameObject GameObject => gameObject;
        private Transform _headTransform;
        private Vector3 _offset;
        private HighlightSettings _highlightSettings;
        private Renderer _renderer;
        public bool IgnoreHighlighting => false;
        public bool ShowCircleIndicator { private get; set; }
        public bool ShowArrows { private get; set; }
        
        private void LateUpdate()
        {
            var viewDirection = transform.position - _headTransform.position;
            // Dropping the vertical component keeps the arrow upright, so it only yaws to point
            // along the horizontal line from the head to the arrow.
            viewDirection.y = 0;
            transform.rotation = Quaternion.LookRotation(viewDirection, Vector3.up);
            
            float distance = viewDirection.magnitude;
            // With the default scales, a distance of 1.25 or less gives t = 0 and a final scale of
            // 0.75; 5.625 gives t = 0.5, a Lerp of 3 and a scale of 2.25; 10 or more clamps to
            // 3.75.
            float t = Mathf.InverseLerp(1.25f, 10.0f, distance);
            float newScale = Mathf.Lerp(_minDistanceScale, _maxDistanceScale, t);
            transform.localScale = Vector3.one * _standardScale * newScale;
        }

        public void Setup(Vector3 offset, bool useBoundsCenterAsHighlightPosition, HighlightSettings highlightSettings)
        {
            _highlightSettings = highlightSettings;
            _offset = offset;
            transform.localScale = Vector3.one * _standardScale;
            _headTransform = MonoSingleton<BaseXRDeviceManager>.Instance.CameraRigHead;
            // Tweening with DOTween
            _arrowTransform.DOLocalMoveY(-_tweenAmount, _tweenDuration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

            _renderer = _arrowTransform.GetComponent<Renderer>();
            _renderer.material.color = _highlightSettings.SelectColor;
        }
       
        public void Show()
        {
            _arrowTransform.gameObject.GetComponent<MeshRenderer>().enabled = true;
        }
        
        public void Hide()
        {
            _arrowTransform.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }

        public void SetPosition(Bounds bounds, Transform objectTransform)
        {
            SetPosition(bounds, bounds.center, objectTransform);
        }

        public void SetPosition(Bounds bounds, Vector3 position, Transform objectTransform)
        {
            // The arrow sits _heightOffset above the top of the bounds at the given x and z;
            // _offset is local to objectTransform, so it follows that object's rotation and scale
            // but not its position.
            gameObject.transform.position = new Vector3(position.x, position.y + _heightOffset + bounds.extents.y, position.z) + objectTransform.TransformVector(_offset);
            _renderer.material.color = _highlightSettings.SelectColor;
        }
        
        public void SetColor(Color color)
        {
            // Targets the first MeshRenderer found under this object, and a later SetPosition
            // reapplies SelectColor through _renderer.
            GetComponentInChildren<MeshRenderer>().material.SetColor("_Color", color);
        }

        private void OnDestroy()
        {
            _arrowTransform.DOKill();
        }
    }
}
