/*
 * Drives the ring and arrow indicator shown on an interactive object. Each frame the ring turns to
 * face the viewer's head and grows with viewing angle and distance, and the drag arrows follow the
 * manipulation axis. Setup must run first to capture the head transform, the materials, and the
 * starting scale and transparency. CompleteSetup then fixes rotate or drag mode and the axis, and
 * shows the parts. Hover coroutines, SetProgress and SetCompletion all feed one progress value,
 * which UpdateFromProgress turns into ring transparency and a color blend shared by ring and
 * arrows.
 */
using System.Collections;
using UnityEngine;
using BelvoTo.Utilities;
using BelvoTo.XRCore;
using Synergy.StateManager;
using Synergy.SynergyAppState;

namespace Pelberia.Common.Highlighting
{
    public class InteractivePlacementIndicator : MonoBehaviour, IHighlightPlacementIndicator
    {
        /// <summary>
        /// The angle between the head's forward direction and the object is clamped to this range
        /// and mapped linearly onto 0.._angleScaleModifier of extra ring scale.
        /// </summary>
        [Header("Angle Scaling")]
        [SerializeField] private float _minAngle = 25f;
        [SerializeField] private float _maxAngle = 65f;
        [SerializeField] private float _angleScaleModifier = 3f;

        /// <summary>
        /// The head-to-object distance is clamped to this range and mapped linearly onto
        /// 0.._distanceScaleModifier of extra ring scale.
        /// </summary>
        [Header("Distance Scaling")]
        [SerializeField] private float _minDistance = 2f;
        [SerializeField] private float _maxDistance = 5f;
        [SerializeField] private float _distanceScaleModifier = 2f;

        [SerializeField] private float _circleScaleDuration = 0.5f;
        [Header("Hover Properties")]
        [SerializeField] private float _circleScaleMultiplier;
        /// <summary>
        /// Inner visibility value reached at full progress; the starting value is read from the
        /// material in Setup.
        /// </summary>
        [SerializeField] private float _circleScaleTransparency = 1.0f;
        [SerializeField] private Color _circleScaleColor;

        [Space]

        [SerializeField] private Transform _circleObject;
        [SerializeField] private Renderer _circleRenderer;
        [SerializeField] private Transform _rotateArrowParent;
        [SerializeField] private Transform _dragArrowParent;
        [SerializeField] private Transform _dragArrowTransform;
        [SerializeField] private Animator _animator;
        [SerializeField] private Renderer _rotateArrowRenderer;
        [SerializeField] private Renderer _dragArrowRenderer;

        private bool _rotateMode;
        private Transform _headTransform;
        private Vector3 _axis;
        private Material _circleMaterial;
        private Material _rotateArrowMaterial;
        private Material _dragArrowMaterial;
        /// <summary>
        /// Hover contribution to the ring scale, 1 when not hovered; it is added to the angle and
        /// distance terms rather than multiplied with them.
        /// </summary>
        private float _hoverScale = 1f;
        /// <summary>
        /// The ring's local x scale captured in Setup; all later ring scaling multiplies this
        /// value.
        /// </summary>
        private float _startScaleAmount;
        private float _startTransparency;
        private Vector3 _offset;
        private Transform _directionTransform;
        private bool _useBoundsCenterAsHighlightIndicator = true;
        private HighlightSettings _highlightSettings;
        /// <summary>
        /// Progress from 0 to 1 that drives color and transparency; hover, SetProgress and
        /// completion all write to it.
        /// </summary>
        private float _progress;
        private bool _complete;

        public GameObject GameObject => gameObject;
        public bool IgnoreHighlighting => true;
        public bool ShowCircleIndicator { private get; set; }
        public bool ShowArrows { private get; set; }

        /// <summary>
        /// Needs Setup to have run first, because it reads the head transform and the materials.
        /// Worked example with the default ranges: at 45 degrees and 3.5 m, InverseLerp gives 0.5
        /// for both terms, so the extra scales are 1.5 and 1.0. With a hover scale of 1 the ring is
        /// then 3.5 times its start scale. At 25 degrees or less and 2 m or closer, it stays at
        /// start scale times hover scale.
        /// </summary>
        private void LateUpdate()
        {
            CounterParentScale();
            Vector3 solveVectorBetweenHeadAndObject = _headTransform.position - _circleObject.position;
            // Looking along the vector toward the head makes the ring face the viewer.
            Quaternion rotation = Quaternion.LookRotation(solveVectorBetweenHeadAndObject, Vector3.up);
            _circleObject.rotation = rotation;

            float angle = Mathf.Clamp(Vector3.Angle(_headTransform.forward, (solveVectorBetweenHeadAndObject * -1).normalized), _minAngle, _maxAngle);
            float angleAsProgress = Mathf.InverseLerp(_minAngle, _maxAngle, angle);
            float angleScaleAmount = Mathf.Lerp(0f, _angleScaleModifier, angleAsProgress);

            float distance = Mathf.Clamp(solveVectorBetweenHeadAndObject.magnitude, _minDistance, _maxDistance);
            float distanceAsProgress = Mathf.InverseLerp(_minDistance, _maxDistance, distance);
            float distanceScaleAmount = Mathf.Lerp(0f, _distanceScaleModifier, distanceAsProgress);

            _circleObject.localScale = Vector3.one * _startScaleAmount * (angleScaleAmount + distanceScaleAmount + _hoverScale);

            // Each frame the drag arrows point along the world-space axis, using the head
            // direction as up so they stay turned toward the viewer. Rotate arrows are aimed only
            // once, in CompleteSetup.
            if (ShowArrows && !_rotateMode)
            {
                Vector3 forward = transform.parent.parent.TransformDirection(Vector3.forward);
                Quaternion rotateTowards = Quaternion.LookRotation(_directionTransform.TransformDirection(_axis), solveVectorBetweenHeadAndObject);
                _dragArrowParent.rotation = rotateTowards;
            }

            // Reapplies color every frame, so changes to progress or completion show even when no
            // coroutine is running.
            UpdateFromProgress(_progress);
        }

        /// <summary>
        /// Sets local scale to the reciprocal of the parent's world scale on each axis, so the
        /// indicator keeps unit world scale however the parent is scaled. For example, a parent
        /// lossy scale of (2, 0.5, 1) gives (0.5, 2, 1). If any axis is near zero it returns
        /// without changing anything, keeping the previous scale rather than dividing by zero.
        /// </summary>
        private void CounterParentScale()
        {
            if (transform.parent != null)
            {
                Vector3 originalScale = transform.parent.lossyScale;
                Vector3 newScale = Vector3.one;
                for (int i = 0; i < 3; ++i)
                {
                    if (Mathf.Abs(originalScale[i]) < Mathf.Epsilon)
                    {
                        return;
                    }

                    newScale[i] = 1f / originalScale[i];
                }
                transform.localScale = newScale;
            }
        }

        /// <summary>
        /// Must run before the first LateUpdate. Reading Renderer.material gives this renderer its
        /// own material instance, so later color changes affect only this indicator. The head is
        /// the main camera on 2D platforms and the XR rig head otherwise. Arrow renderers may be
        /// null; their materials then stay null and are skipped.
        /// </summary>
        public void Setup(Vector3 offset, bool useBoundsCenterAsHighlightIndicator, HighlightSettings highlightSettings)
        {
            _highlightSettings = highlightSettings;
            PlatformState platformState = SynergyStateManager.GetSingleton<PlatformState>();
            _offset = offset;
            _useBoundsCenterAsHighlightIndicator = useBoundsCenterAsHighlightIndicator;
            _headTransform = platformState.Is2dPlatform ? Camera.main.transform : MonoSingleton<BaseXRDeviceManager>.Instance.CameraRigHead;
            _circleMaterial = _circleRenderer.material;
            _rotateArrowMaterial = _rotateArrowRenderer?.material;
            _dragArrowMaterial = _dragArrowRenderer?.material;
            _startScaleAmount = _circleObject.transform.localScale.x;
            _startTransparency = _circleMaterial.GetFloat("_InnerVisibility");
            _complete = false;
            UpdateFromProgress(0f);
        }

        /// <summary>
        /// In drag mode the axis is read in the space of the given transform's parent, and in
        /// rotate mode in the transform's own space. flippedDirection reverses the axis. This ends
        /// by calling Show, so ShowCircleIndicator and ShowArrows should be set beforehand.
        /// </summary>
        public void CompleteSetup(bool rotateMode, Transform directionTransform, Vector3 axis, bool flippedDirection)
        {
            _rotateMode = rotateMode;
            if (!rotateMode)
            {
                directionTransform = directionTransform.parent;
            }
            _directionTransform = directionTransform;
            if (flippedDirection)
            {
                axis *= -1;
            }
            _axis = axis;

            Vector3 direction = _directionTransform.TransformDirection(_axis);
            _rotateArrowParent.rotation = Quaternion.LookRotation(direction, Vector3.up);
            Show();
        }

        public void Show()
        {
            // Only the arrow set matching the mode is enabled, and the animator plays the state
            // named after that mode.
            _circleObject.gameObject.SetActive(ShowCircleIndicator);
            _rotateArrowParent.gameObject.SetActive(ShowArrows && _rotateMode);
            _dragArrowParent.gameObject.SetActive(ShowArrows && !_rotateMode);
            _animator.Play(_rotateMode ? "Rotate" : "Drag");
        }

        public void Hide()
        {
            _circleObject.gameObject.SetActive(false);
            _rotateArrowParent.gameObject.SetActive(false);
            _dragArrowParent.gameObject.SetActive(false);
            StopAllCoroutines();
            // Forces the base colour and transparency so a cut-off hover does not leave a midway
            // look.
            _hoverScale = 1f;
            UpdateFromProgress(0f);
        }

        /// <summary>
        /// The offset passes through TransformVector, so it rotates and scales with the object. It
        /// is then added to either the bounds center or the object's pivot, depending on the choice
        /// made in Setup.
        /// </summary>
        public void SetPosition(Bounds bounds, Transform objectTransform)
        {
            if (_useBoundsCenterAsHighlightIndicator)
            {
                transform.position = bounds.center + objectTransform.TransformVector(_offset);
            }
            else
            {
                transform.position = objectTransform.position + objectTransform.TransformVector(_offset);
            }
        }

        public void OnHoverEnter()
        {
            // Unity cannot start a coroutine on an inactive object. Stopping any running coroutine
            // first keeps an enter and an exit animation from fighting over progress.
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(Scale(true));
            }
        }

        public void OnHoverExit()
        {
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(Scale(false));
            }
        }

        /// <summary>
        /// Waits until the current frame ends, then over _circleScaleDuration seconds raises
        /// progress from 0 to 1 on enter, or lowers it from 1 to 0 on exit. The last step can
        /// overshoot above 1 or below 0, but the Lerp calls clamp, so the visuals settle exactly at
        /// the end values.
        /// </summary>
        private IEnumerator Scale(bool entered)
        {
            yield return new WaitForEndOfFrame();
            float time = 0.0f;
            while (time < _circleScaleDuration)
            {
                time += Time.deltaTime;
                _progress = time / _circleScaleDuration;
                if (!entered)
                {
                    _progress = 1.0f - _progress;
                }
                _hoverScale = Mathf.Lerp(1f, _circleScaleMultiplier, _progress);
                UpdateFromProgress(_progress);
                yield return null;
            }
        }

        /// <summary>
        /// When complete, progress is pinned to 1 and the target color becomes CoordinateReadyColor
        /// instead of FocusColor, so a finished state shows the full ready color regardless of
        /// hover. At progress 0 the color is SelectColor.
        /// </summary>
        private void UpdateFromProgress(float progress)
        {
            if (_complete)
            {
                progress = 1f;
            }
            _progress = progress;
            float transparency = Mathf.Lerp(_startTransparency, _circleScaleTransparency, progress);
            Color color = Color.Lerp(_highlightSettings.SelectColor, _complete ? _highlightSettings.CoordinateReadyColor : _highlightSettings.FocusColor, progress);
            _circleMaterial.SetFloat("_InnerVisibility", transparency);
            _circleMaterial.SetColor("_Color", color);
            _dragArrowMaterial?.SetColor("_Color", color);
            _rotateArrowMaterial?.SetColor("_Color", color);
        }

        /// <summary>
        /// Applies the change at once. After completion is cleared, progress stays pinned at 1
        /// until something else writes it.
        /// </summary>
        public void SetCompletion(bool ready)
        {
            _complete = ready;
            UpdateFromProgress(_progress);
        }

        /// <summary>
        /// Progress set here persists until a hover coroutine overwrites it, since LateUpdate
        /// reapplies it every frame.
        /// </summary>
        public void SetProgress(float progress)
        {
            _progress = progress;
            UpdateFromProgress(progress);
        }
    }
}
