/*
 * A slider whose position blends between two colours given to Initialize. Initialize stores the
 * two ends, hooks the value listener and paints a 775x350 gradient as the background. When the
 * user moves the slider, the handle is recoloured and both the value callback and the colour
 * callback are raised. SetSliderToClosestColor works the other way: it projects a colour onto one
 * channel of the gradient and moves the slider without raising callbacks. The component owns the
 * generated texture and sprite and destroys them when the background is rebuilt or the component
 * is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Avatar.Scripts
{
    public class AvatarConfigurationSlider : MonoBehaviour
    {
        public Action<float> OnConfigurationSliderChanged;
        public Action<Color> OnConfigurationSliderColorChanged;

        public Slider Slider => _slider;
        
        [SerializeField] private Slider _slider;
        [SerializeField] private Image _sliderBackground;
        [SerializeField] private Image _sliderHandle;
        
        private Color _leftColor;
        private Color _rightColor;
        
        private const int TEXTURE_WIDTH = 775;
        private const int TEXTURE_HEIGHT = 350;

        private Texture2D _backgroundTexture;
        private Sprite _backgroundSprite;

        public void Initialize(Color leftColor, Color rightColor)
        {
            _leftColor = leftColor;
            _rightColor = rightColor;
            
            InitializeSlider();
            CreateSliderBackground();
        }

        private void OnDestroy()
        {
            if (_slider != null) _slider.onValueChanged.RemoveAllListeners();
            ReleaseBackground();
        }

        private void ReleaseBackground()
        {
            if (_backgroundSprite != null) Destroy(_backgroundSprite);
            if (_backgroundTexture != null) Destroy(_backgroundTexture);
            _backgroundSprite = null;
            _backgroundTexture = null;
        }
        
        public void SetSliderToClosestColor(Color col)
        {
            // Works with RGBA vectors relative to the left colour, so the left end is the origin
            // and the right end becomes c1.
            var c0 = (Vector4) _leftColor;
            var c1 = (Vector4) _rightColor;
            var cc = (Vector4)col;

            cc -= c0;
            c1 -= c0;

            //Prefer channels that are more significant
            if (Mathf.Abs(c1.z) > Mathf.Abs(c1.x))
            {
                c1.x = c1.z;
                cc.x = cc.z;
            }

            if (Mathf.Abs(c1.y) > Mathf.Abs(c1.x))
            {
                c1.x = c1.y;
                cc.x = cc.y;
            }
            
            // InverseLerp returns 0 when both ends share the chosen channel. Because the value is
            // set silently, no callbacks fire, so the handle is recoloured directly here.
            var sliderValue = Mathf.Clamp01(Mathf.InverseLerp(0, c1.x, cc.x));
            _slider.SetValueWithoutNotify(sliderValue);
            SetHandleColorBasedOnValue(_slider.value, out var dummyColor);
        }

        private void InitializeSlider()
        {
            _slider.onValueChanged.AddListener(OnSliderValueChanged);
            // Colours the handle for the slider's current value straight away, before the user
            // moves it.
            SetHandleColorBasedOnValue(_slider.value, out var newColor);
        }

        private void SetHandleColorBasedOnValue(float value, out Color newColor)
        {
            newColor = CalculateCurrentColor(value);
            _sliderHandle.color = newColor;
        }

        private Color CalculateCurrentColor(float sliderValue)
        {
            return Color.Lerp(_leftColor, _rightColor, sliderValue);
        }

        private void OnSliderValueChanged(float value)
        {
            SetHandleColorBasedOnValue(value, out var newColor);
            
            OnConfigurationSliderChanged?.Invoke(value);
            OnConfigurationSliderColorChanged?.Invoke(newColor);
        }

        private void CreateSliderBackground()
        {
            var width = TEXTURE_WIDTH;
            var height = TEXTURE_HEIGHT;
            // Frees any earlier gradient, so calling Initialize again doesn't leave old textures
            // behind.
            ReleaseBackground();
            var colorTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);

            for (var x = 0; x < width; x++)
            {
                // t runs from 0 at the first column to exactly 1 at the last column, 774, so both
                // end colours appear in the texture.
                var t = x / (float)(width - 1);
                    
                var hueValue = Color.Lerp(_leftColor, _rightColor, t);

                for (var y = 0; y < height; y++)
                {
                    colorTexture.SetPixel(x, y, hueValue);
                }
            }

            colorTexture.Apply();
            var circleSprite = Sprite.Create(colorTexture, new Rect(0, 0, width, height), Vector2.one * 0.5f, 100);
            _sliderBackground.sprite = circleSprite;
            _backgroundTexture = colorTexture;
            _backgroundSprite = circleSprite;
        }
    }
}
