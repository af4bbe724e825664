/*
 * A selectable configurator button that shows either a downloaded thumbnail or a fallback icon.
 * Initialize stores the click callback, the file id and an on-enable callback, and it runs only
 * once; later calls log a warning and return. FetchThumbnail uses the stored id to request image
 * bytes through the configurator state's callback handler. It turns those bytes into a sprite that
 * this component owns and destroys when the sprite is replaced or the component is destroyed.
 */
using System;
using System.Linq;
using Common.CVI;
using Modules.SynergyXR_SynergyAppState;
using Pelberia;
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.InternalBackend;

namespace Common.Avatar.Scripts
{
    public class AvatarCharacteristicsButton : MonoBehaviour
    {
        [SerializeField] private GameObject _backgroundImage;
        [SerializeField] private Image _icon;
        [SerializeField] private Button _button;
        [SerializeField] private Sprite _nothingIcon;

        private AvatarConfiguratorState _configuratorState;
        private string _fileInfoId;
        public string InfoId => _fileInfoId;
        public Color IconColor => _icon.color;

        private Action _buttonClickAction;
        private Action _onEnableAction;
        
        private bool _initialized;
        private Sprite _previewSprite;

        public void Initialize(Action onClickAction, string fileInfoId = null, Action onEnableAction = null)
        {

            if (_initialized)
            {
                Debug.LogWarning("AvatarConfigurationButton has already been initialized! Aborting.");
                return;
            }
            
            // The configurator state is fetched here, so FetchThumbnail with a non-empty id relies
            // on Initialize having run first.
            _configuratorState = SynergyStateManager.GetSingleton<AvatarConfiguratorState>(false);
            
            _buttonClickAction = onClickAction;
            _fileInfoId = fileInfoId;
            _button.onClick.AddListener(() =>
            {
                _buttonClickAction?.Invoke();
            });

            _initialized = true;

            _onEnableAction = onEnableAction;
        }

        private void OnEnable()
        {
            // Runs the callback given to Initialize each time the object becomes active. Before
            // Initialize the field is null, so nothing happens.
            _onEnableAction?.Invoke();
        }

        public async void FetchThumbnail(Color color)
        {
            // An empty id means the "nothing" choice. The fallback sprite is shown in the
            // sub-label colour, and no backend request is made.
            if (string.IsNullOrEmpty(_fileInfoId))
            {
                _icon.sprite = _nothingIcon;
                _icon.color = StylableComponent.GetCviColor(StylableComponent.CviColor.SubLabel);
                _icon.gameObject.SetActive(true);
                return;
            }
            
            var (thumbnailBytes, error) = await _configuratorState.CallbackHandler.GetThumbnail(_fileInfoId);
            
            // If the request returns an error or no bytes, the icon keeps whatever it was showing
            // before.
            if (!thumbnailBytes.IsNullOrEmpty() && error == null)
            {
                // The previous sprite and its texture are destroyed before they are replaced, so
                // repeated fetches don't keep old textures in memory.
                if (_previewSprite != null)
                {
                    Destroy(_previewSprite.texture);
                    Destroy(_previewSprite);
                }
                _previewSprite = CreatePreviewSprite(thumbnailBytes);
                
                _icon.sprite = _previewSprite;
                // A default Color, which is transparent black with every component at zero, counts
                // as "no tint", so the icon falls back to white.
                if (color != new Color())
                {
                    _icon.color = color;
                }
                else
                {
                    _icon.color = Color.white;
                }
                _icon.gameObject.SetActive(true);
            }
        }
        
        private Sprite CreatePreviewSprite(byte[] bytes)
        {
            Texture2D tex = new Texture2D(2, 2);   // The size will be replaced by image size
            ImageConversion.LoadImage(tex, bytes);
            tex.wrapMode = TextureWrapMode.Clamp;
            
            return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), Vector2.one * 0.5f, 100);
        }

        public void SetSelectIconState(bool selected)
        {
            _backgroundImage.SetActive(selected);
        }

        public void SetColor(Color color)
        {
            _icon.color = color;
        }

        public void SetCustomIcon(Sprite sprite)
        {
            _icon.sprite = sprite;
            _icon.gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            if (_previewSprite != null)
            {
                Destroy(_previewSprite.texture);
                Destroy(_previewSprite);
                _previewSprite = null;
            }

            if (_button != null) _button.onClick.RemoveAllListeners();
        }
    }
}
