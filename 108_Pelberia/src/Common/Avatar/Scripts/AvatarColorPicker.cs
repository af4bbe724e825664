/*
 * Drives an HSV colour picker window made of a generated hue/saturation wheel and a slider for
 * value, with the current colour held in a private ColorHSV. InitializeColorPicker must run first:
 * it closes the window, sets the slider range, fetches the state singletons, subscribes to the
 * flow and menu changes that close the window, and builds both textures. Pointer presses and drags
 * on the wheel set hue and saturation, and the slider sets value. Each of these changes raises
 * ColorModified and refreshes the UI, while SetColor updates the picker from outside without
 * raising the event. Every LateUpdate keeps the window next to a transform supplied by the caller.
 */
using System;
using Modules.SynergyXR_SynergyAppState;
using Pelberia;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Common.Avatar.Scripts
{
    public class AvatarColorPicker : MonoBehaviour, IDragHandler, IPointerDownHandler
    {
        /// <summary>
        /// Raised only by SetOpenState(false) while the window is active. ToggleOpenState never
        /// raises it.
        /// </summary>
        public event Action OnWindowClosed;
        public event Action<Color> ColorModified;

        [Header("General")]
        [SerializeField] private RectTransform _parentObject;
        [SerializeField] private RectTransform _arrowObject;
        
        [Header("Color Wheel")]
        [SerializeField] private Image _colorWheel;
        [SerializeField] private Transform _dragHandle;
        [SerializeField] private Image _dragHandleImage;
        
        [Header("Value Slider")]
        [SerializeField] private Slider _valueSlider;
        [SerializeField] private Image _valueSliderBackground;
        [SerializeField] private Image _valueSliderHandle;
        
        private SynergyUserState _userState;
        private PlatformState _platformState;
        private AvatarConfiguratorState _configuratorState;
        private Transform _relativeTransform;
        
        /// <summary>
        /// Stores H, S, V and A directly, so hue and saturation survive when the value drops to
        /// zero. All fields start at zero.
        /// </summary>
        private readonly ColorHSV _currentColor = new ();
        /// <summary>
        /// Pixel size of the generated wheel texture. The wheel's radius in texture space is half
        /// of this, 400, and the pointer math maps back into this space.
        /// </summary>
        private const int ColorWheelSize = 800;

        public GameObject GetParent()
        {
            return _parentObject.gameObject;
        }

        public void SetRelativeTransform(Transform t)
        {
            _relativeTransform = t;
        }

        public void SetOpenState(bool open)
        {
            // The close event fires only when an open window is actually closed, so repeated
            // closes don't raise it twice.
            if (!open && _parentObject.gameObject.activeSelf)
            {
                OnWindowClosed?.Invoke();
            }
            
            _parentObject.gameObject.SetActive(open);
        }

        public void ToggleOpenState()
        {
            _parentObject.gameObject.SetActive(!_parentObject.gameObject.activeSelf);
        }

        public void InitializeColorPicker(float vMin, float vMax)
        {
            SetOpenState(false);
            
            _valueSlider.minValue = vMin;
            _valueSlider.maxValue = vMax;
            
            _userState = SynergyStateManager.GetSingleton<SynergyUserState>(false);
            // The flow state and the intro sub-state feed the same handler, so a change in either
            // one re-checks whether the window may stay open.
            SynergyStateManager.Subscribe(this, OnUserFlowStateChanged, _userState.UserFlowState);
            SynergyStateManager.Subscribe(this, OnUserFlowStateChanged, _userState.UserIntroSubState);
            
            _platformState = SynergyStateManager.GetSingleton<PlatformState>(false);
            
            _configuratorState = SynergyStateManager.GetSingleton<AvatarConfiguratorState>(false);
            SynergyStateManager.Subscribe(this, OnSubMenuTypeChanged, _configuratorState.MenuType);
            
            GenerateColorWheelTexture();
            GenerateValueSliderTexture();

            // _currentColor starts with V at 0, so the slider is clamped to its minimum unless
            // SetColor ran earlier.
            _valueSlider.value = _currentColor.V;
            // Only user-driven slider changes reach this listener. UpdateUI sets the slider
            // without notifying, so it never calls back into this listener.
            _valueSlider.onValueChanged.AddListener(v =>
            {
                _currentColor.V = v;
                ColorModified?.Invoke(_currentColor.GetColor());
                UpdateUI();
            });
            UpdateUI();
        }

        private void OnUserFlowStateChanged()
        {
            // The window stays open only during avatar customization, either as the main flow
            // state or as the customization sub-state of the intro flow. In any other state, an
            // open window is closed.
            if (_userState.UserFlowState.Value != SynergyUserState.FlowState.AvatarCustomization)
            {
                if (_userState.UserFlowState.Value != SynergyUserState.FlowState.OVRUserIntroduction ||
                    _userState.UserIntroSubState.Value != SynergyUserState.IntroSubState.AvatarCustomization)
                {
                    if (_parentObject.gameObject.activeInHierarchy)
                    {
                        SetOpenState(false);
                    }
                }
            }
        }

        private void OnSubMenuTypeChanged()
        {
            SetOpenState(false);
        }

        private void LateUpdate()
        {
            // Positioning is skipped until SetRelativeTransform has supplied a target.
            if (!gameObject.activeInHierarchy || _relativeTransform == null)
            {
                return;
            }
            PositionRelativeToTransform();
        }

        private void PositionRelativeToTransform()
        {
            AnchorArrowToRelativeTransform();
            LetParentFollowArrow();
        }

        private void AnchorArrowToRelativeTransform()
        {
            _arrowObject.position = _relativeTransform.position;
            var anchorPosition = _arrowObject.anchoredPosition;
            
            // Shifts the arrow left by 65% of its own width, so it sits beside the target rather
            // than on top of it.
            anchorPosition.x -= _arrowObject.rect.width * 0.65f;
            _arrowObject.anchoredPosition = anchorPosition;
        }

        private void LetParentFollowArrow()
        {
            var arrowPos = _arrowObject.position;
            var windowPos = _parentObject.position;

            // The window only moves vertically. If the arrow is above the window's pivot, the
            // window rises to the arrow's height. If the arrow drops further below the pivot than
            // 45% of the window's height, scaled by its x scale, the window is lowered just enough
            // to put the arrow at that lower limit. Between these two limits the window stays
            // where it is.
            if (arrowPos.y > windowPos.y)
            {
                // We are above
                windowPos.y += arrowPos.y - windowPos.y;
            }
            else if (arrowPos.y <= windowPos.y - _parentObject.rect.height * _parentObject.lossyScale.x * 0.45f)
            {
                // We are below
                windowPos.y -= windowPos.y - _parentObject.rect.height * _parentObject.lossyScale.x * 0.45f - arrowPos.y;
            }

            _parentObject.position = windowPos;
        }

        private void OnEnable()
        {
            // Each time this component is enabled, the window is placed beside the target once.
            SetInitialPosition();
        }

        private void SetInitialPosition()
        {
            if (_relativeTransform == null)
            {
                return;
            }
            
            _parentObject.position = _relativeTransform.position;
            var anchorPosition = _parentObject.anchoredPosition;
            // Places the window's pivot half its width plus 80 units to the left of the target and
            // resets its anchored y to 0. For example, a window 600 wide ends up 380 to the left.
            anchorPosition.x -= _parentObject.rect.width * 0.5f + 80;
            anchorPosition.y = 0;
            _parentObject.anchoredPosition = anchorPosition;
        }

        private void OnDestroy()
        {
            // Removes every state subscription registered with this component as the owner.
            SynergyStateManager.ClearAllSubscriptions(this);
            
            if (_valueSlider != null) _valueSlider.onValueChanged.RemoveAllListeners();
        }

        private void GenerateColorWheelTexture()
        {
            var colorTexture = new Texture2D(ColorWheelSize, ColorWheelSize);
            
            for (var x = 0; x < ColorWheelSize; x++)
            {
                for (var y = 0; y < ColorWheelSize; y++)
                {
                    // Each pixel's distance from the centre, divided by the 400-pixel radius,
                    // becomes its saturation. Pixels beyond a distance of 1 are transparent, so
                    // the square texture shows as a disc.
                    var center = new Vector2((ColorWheelSize / 2f), (ColorWheelSize / 2f));
                    var pos = new Vector2(x, y);
                    var distance = Vector2.Distance(center, pos) / (ColorWheelSize / 2f);

                    if (distance <= 1f)
                    {
                        // Atan2 takes x before y here, so the angle is measured from the +y axis.
                        // Adding π shifts the range to 0..2π, and the division below turns it into
                        // a hue of 0..1. For example, the pixel straight above the centre gives
                        // atan2(0, positive) = 0, so its hue is 0.5.
                        var angle = Mathf.Atan2(pos.x - center.x, pos.y - center.y) + Mathf.PI;
                        var hue = angle / (2 * Mathf.PI);
                        // Value is fixed at 1 here. The wheel's brightness comes from the Image
                        // tint applied in UpdateUI.
                        var color = Color.HSVToRGB(hue, distance, 1);
                        colorTexture.SetPixel(x, y, color);
                    }
                    else
                    {
                        colorTexture.SetPixel(x, y, Color.clear);
                    }
                }
            }

            colorTexture.Apply();
            var circleSprite = Sprite.Create(colorTexture, new Rect(0, 0, ColorWheelSize, ColorWheelSize), Vector2.one * 0.5f);
            _colorWheel.sprite = circleSprite;
        }

        private void GenerateValueSliderTexture()
        {
            // The texture matches the slider's rect size, truncated to whole pixels.
            _valueSlider.TryGetComponent<RectTransform>(out var rect);
            var actualDimension = rect.rect;
            var w = (int) actualDimension.width;
            var h = (int) actualDimension.height;
            var colorTexture = new Texture2D(w, h);
            
            for (var x = 0; x < w; x++)
            {
                for (var y = h; y >= 0; y--)
                {
                    // Each row's grey level is minValue plus maxValue times the row's fraction of
                    // the height, and it is the same in every column. For example, with 0.01 and 1
                    // the middle row is 0.51.
                    var hueValue = _valueSlider.minValue + _valueSlider.maxValue * ((float) y / h);
                    var color = Color.HSVToRGB(0, 0, hueValue);
                    colorTexture.SetPixel(x, y, color);
                }
            }

            colorTexture.Apply();
            colorTexture.wrapMode = TextureWrapMode.Clamp;
            var bar = Sprite.Create(colorTexture, new Rect(0, 0, w, h), Vector2.one * 0.5f);
            _valueSliderBackground.sprite = bar;
        }

        private void UpdateUI()
        {
            _dragHandle.localPosition = GetPositionFromColor(_currentColor.H, _currentColor.S);
            // The slider shows at least 0.01 even when V is 0. The change is made without
            // notification, so it does not trigger the slider listener again.
            _valueSlider.SetValueWithoutNotify(Mathf.Clamp(_currentColor.V, 0.01f, 1f));
            // A grey at the current value; hue does not matter when saturation is zero. Tinting
            // the full-brightness wheel with it darkens the wheel to match V.
            var adjustedColor = Color.HSVToRGB(1, 0, _currentColor.V);
            _valueSliderHandle.color = adjustedColor;
            _colorWheel.color = adjustedColor;
            _dragHandleImage.color = _currentColor.GetColor();
        }

        public void OnDrag(PointerEventData eventData)
        {
            OnColorWheelHandleMoved(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnColorWheelHandleMoved(eventData);
        }

        private void OnColorWheelHandleMoved(PointerEventData eventData)
        {
            // Move handle to cursor position
            var t = _colorWheel.transform;
            // On 2D platforms the handle follows the pointer's screen position. Elsewhere it
            // follows the world point where the pointer's raycast hit.
            var targetPosition = _platformState.Is2dPlatform.Value ? eventData.position : (Vector2) eventData.pointerCurrentRaycast.worldPosition;
            var offset = targetPosition - (Vector2) t.position;
            // The wheel's radius in world units, treating the wheel as 800 local units wide and
            // scaling by its x scale. A pointer beyond this radius is pulled back onto the rim
            // along the same direction.
            var globalRectSize = ColorWheelSize / 2f * t.lossyScale.x;
            if (offset.magnitude > globalRectSize)
            {
                targetPosition = (Vector2) _colorWheel.transform.position + offset.normalized * globalRectSize;
            }
            _dragHandle.position = targetPosition;
            var localPosition = _dragHandle.localPosition;
            // Zeroing local z keeps the handle flat on the wheel after it is placed at a
            // world-space hit point.
            localPosition = new Vector3(localPosition.x, localPosition.y, 0);
            _dragHandle.localPosition = localPosition;

            // Calculate color from handle position
            SetColorFromPosition(eventData);
        }

        private void SetColorFromPosition(PointerEventData eventData)
        {
            _colorWheel.TryGetComponent<RectTransform>(out var rect);
            var actualDimension = rect.rect;
            // The colour comes from the raw pointer, not the clamped handle, and it changes only
            // when the screen point maps onto the wheel's plane. Saturation is clamped to 1, so
            // points outside the rim give full saturation.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out var pos))
            {
                // Converts the local point, whose origin is the rect centre, into the 0..800
                // texture space. The same Atan2 formula used to generate the wheel then gives the
                // matching hue.
                var normalized = new Vector2((pos.x / actualDimension.size.x + 0.5f) * ColorWheelSize,
                    (pos.y / actualDimension.size.y + 0.5f) * ColorWheelSize);
                var center = new Vector2(ColorWheelSize / 2f, ColorWheelSize / 2f);
                var distance = Mathf.Clamp(Vector2.Distance(center, normalized) / (ColorWheelSize / 2f), 0, 1f);
                var angle = Mathf.Atan2(normalized.x - center.x, normalized.y - center.y) + Mathf.PI;
                var hue = angle / (2 * Mathf.PI);
                _currentColor.H = hue;
                _currentColor.S = distance;
                ColorModified?.Invoke(_currentColor.GetColor());
                UpdateUI();
            }
        }

        private Vector2 GetPositionFromColor(float hue, float saturation)
        {
            _colorWheel.TryGetComponent<RectTransform>(out var rect);
            var actualDimension = rect.rect;
            // Inverts the wheel's hue formula, putting the angle back into -π..π. Because the
            // texture used Atan2(x, y), the cosine term is the vertical offset and the sine term
            // the horizontal one. That is why the returned vector swaps them before scaling to the
            // rect size.
            var angle = (hue * 2f * Mathf.PI) - Mathf.PI;
            var distance = saturation * (ColorWheelSize / 2f);
            var displacement = new Vector2(distance * Mathf.Cos(angle), distance * Mathf.Sin(angle));
            return new Vector2((displacement.y + ColorWheelSize / 2f) / ColorWheelSize * actualDimension.size.y - 0.5f * actualDimension.size.y,
                (displacement.x + ColorWheelSize / 2f) / ColorWheelSize * actualDimension.size.x - 0.5f * actualDimension.size.x);
        }

        /// <summary>
        /// Unlike changes from the wheel or the slider, this path raises no ColorModified.
        /// </summary>
        public void SetColor(Color color)
        {
            _currentColor.SetColor(color);
            UpdateUI();
        }

        public Color GetColor()
        {
            return _currentColor.GetColor();
        }

        private class ColorHSV
        {
            public float H;
            public float S;
            public float V;
            public float A;

            public void SetColor(Color color)
            {
                // Converting a grey or black colour from RGB gives a hue and saturation of 0, so
                // any earlier hue is lost.
                Color.RGBToHSV(color, out H, out S, out V);
                A = color.a;
            }

            public Color GetColor()
            {
                var outColor = Color.HSVToRGB(H, S, V);
                // Alpha is kept separately because HSVToRGB returns an opaque colour.
                outColor.a = A;
                return outColor;
            }
        }
    }
}
