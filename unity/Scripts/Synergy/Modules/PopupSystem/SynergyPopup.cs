using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Common.CVI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Synergy.Modules.PopupSystem
{
    /// <summary>
    /// A popup: header, message with its icon, an optional input field, and buttons that run their action and then
    /// close the popup. Subclasses lay themselves out with SetupPopup and SetupPopupButtons in CallCustomPopup and
    /// end with the base call, which wires any callbacks to the buttons and opens the popup.
    /// </summary>
    public class SynergyPopup : MonoBehaviour
    {
        /// <summary>The popup's background and text colours.</summary>
        public enum ColorTheme
        {
            Light,
            Dark,
            Background,
            Info,
            Primary,
            Warning,
            Lavender,
            Green,
        }

        [SerializeField] protected TMP_Text _header;
        [SerializeField] protected TMP_Text _message;
        [SerializeField] protected Image _background;
        [SerializeField] protected Image _messageTypeIcon;
        [SerializeField] protected TMP_InputField _inputField;
        [SerializeField] protected List<Button> _popupBtns = new List<Button>();

        public event Action<SynergyPopup> OnPopupClose;

        /// <summary>The id it was opened with (ClosePopupsWithIdPrefix), or null.</summary>
        public string Id { get; internal set; }

        public PopupSettings Settings { get; private set; }

        public TextAlignment TextAlignment { get; private set; } = TextAlignment.Center;

        public bool IsOpen { get; private set; }

        internal bool IsProgressSpinner { get; set; }

        internal GameObject BlockingBackground { get; set; }

        private SynchronizationContext _mainThread;

        protected virtual void Awake()
        {
            _mainThread = SynchronizationContext.Current;
        }

        /// <summary>
        /// Wires the callbacks to the buttons by index and opens the popup. Without settings the buttons were not
        /// set up by a subclass, so they also close the popup here.
        /// </summary>
        public virtual void CallCustomPopup(List<Action> callbacks, PopupSettings settings = null)
        {
            if (callbacks != null)
            {
                for (int i = 0; i < _popupBtns.Count && i < callbacks.Count; i++)
                {
                    Action callback = callbacks[i];
                    _popupBtns[i].onClick.AddListener(() => callback?.Invoke());
                }
            }

            if (settings == null)
            {
                foreach (Button button in _popupBtns)
                {
                    button.onClick.AddListener(ClosePopup);
                }
            }

            Open(settings);
        }

        public virtual void ClosePopup()
        {
            if (!IsOpen) return;
            IsOpen = false;
            OnPopupClose?.Invoke(this);
            if (BlockingBackground != null)
            {
                Destroy(BlockingBackground);
                BlockingBackground = null;
            }
            if (this != null) gameObject.SetActive(false);
        }

        public void SetText(string text)
        {
            if (_message != null) _message.text = text;
        }

        /// <summary>SetText from any thread: the text is set on the main thread.</summary>
        public void ThreadSafeSetText(string text)
        {
            if (_mainThread == null || SynchronizationContext.Current == _mainThread)
            {
                SetText(text);
                return;
            }
            _mainThread.Post(_ => { if (this != null) SetText(text); }, null);
        }

        /// <summary>Size (in metres of the popup canvas), message alignment, colour theme and message.</summary>
        protected internal void SetupPopup(float width, float height, TextAlignment textAlignment, ColorTheme colorTheme, string message)
        {
            RectTransform rectTransform = transform as RectTransform;
            if (rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(width, height) * PopupManager.UnitsPerMeter;
            }
            TextAlignment = textAlignment;
            ApplyColorTheme(colorTheme);
            SetText(message);
        }

        /// <summary>
        /// One popup button per PopupButton, in order, with its label and theme; each runs its action and then closes
        /// the popup. Buttons the prefab has beyond the list are hidden; missing ones are copied from the first.
        /// </summary>
        protected internal void SetupPopupButtons(List<PopupButton> buttons)
        {
            buttons ??= new List<PopupButton>();
            while (_popupBtns.Count < buttons.Count && _popupBtns.Count > 0)
            {
                Button template = _popupBtns[0];
                Button copy = Instantiate(template, template.transform.parent);
                copy.name = $"{template.name} ({_popupBtns.Count})";
                copy.onClick.RemoveAllListeners();
                _popupBtns.Add(copy);
            }

            for (int i = 0; i < _popupBtns.Count; i++)
            {
                bool used = i < buttons.Count;
                _popupBtns[i].gameObject.SetActive(used);
                if (used)
                {
                    SetupButton(buttons[i], _popupBtns[i]);
                }
            }
        }

        protected void SetupButton(PopupButton popupButton, Button button)
        {
            TMP_Text label = button.GetComponentInChildren<TMP_Text>(true);
            if (label != null) label.text = popupButton.Text;
            StylableButton style = button.GetComponent<StylableButton>();
            if (style != null) style.ButtonColorTheme = popupButton.ColorTheme;
            button.onClick.AddListener(() =>
            {
                popupButton.OnPressed?.Invoke();
                ClosePopup();
            });
        }

        /// <summary>Grows the popup's height to hold the header, the message and the buttons.</summary>
        protected internal void ScalePopupWithText()
        {
            RectTransform rectTransform = transform as RectTransform;
            if (rectTransform == null) return;
            float height = 0f;
            if (_header != null && _header.gameObject.activeSelf) height += _header.preferredHeight;
            if (_message != null) height += _message.preferredHeight;
            if (_inputField != null && _inputField.gameObject.activeSelf) height += PopupManager.LineHeight;
            if (_popupBtns.Exists(b => b.gameObject.activeSelf)) height += PopupManager.LineHeight * 2f;
            height += PopupManager.LineHeight;
            if (height > rectTransform.sizeDelta.y)
            {
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
            }
        }

        /// <summary>Scales the popup up from nothing over the given seconds.</summary>
        protected void StartScalePopupOverTimeRoutine(float seconds)
        {
            if (!gameObject.activeInHierarchy) gameObject.SetActive(true);
            StartCoroutine(ScaleOverTime(seconds));
        }

        private IEnumerator ScaleOverTime(float seconds)
        {
            float time = 0f;
            while (time < seconds)
            {
                transform.localScale = Vector3.one * Mathf.Clamp01(time / seconds);
                yield return null;
                time += Time.deltaTime;
            }
            transform.localScale = Vector3.one;
        }

        /// <summary>Shows the popup and registers it as open; a popup with an ActiveTime fades out and closes after it.</summary>
        internal void Open(PopupSettings settings)
        {
            Settings = settings;
            IsOpen = true;
            gameObject.SetActive(true);
            PopupManager.Instance.Register(this);
        }

        internal IEnumerator FadeAndClose(float activeTime)
        {
            const float fadeTime = 0.5f;
            yield return new WaitForSeconds(Mathf.Max(0f, activeTime - fadeTime));
            CanvasGroup group = GetComponent<CanvasGroup>() ?? gameObject.AddComponent<CanvasGroup>();
            float time = 0f;
            while (time < fadeTime)
            {
                group.alpha = 1f - time / fadeTime;
                yield return null;
                time += Time.deltaTime;
            }
            ClosePopup();
        }

        internal void SetMessageType(PopupManager.MessageType messageType, Sprite sprite)
        {
            if (_messageTypeIcon == null) return;
            if (sprite != null) _messageTypeIcon.sprite = sprite;
            Stylesheet stylesheet = StylesheetManager.GetStylesheet();
            _messageTypeIcon.color = PopupManager.GetMessageTypeCategory(messageType) switch
            {
                PopupManager.MessageCategory.Error => stylesheet.ErrorColor,
                PopupManager.MessageCategory.Warning => stylesheet.WarningColor,
                PopupManager.MessageCategory.Success => new Color32(60, 190, 110, 255),
                _ => stylesheet.GetColor(StylableComponent.CviColor.Primary),
            };
        }

        internal void SetupInput(string defaultText, Action<string> onInputChanged)
        {
            if (_inputField == null) return;
            _inputField.gameObject.SetActive(true);
            _inputField.text = defaultText ?? "";
            onInputChanged?.Invoke(_inputField.text);
            if (onInputChanged != null) _inputField.onValueChanged.AddListener(text => onInputChanged(text));
        }

        internal string InputText => _inputField != null ? _inputField.text : null;

        internal void SetHeader(string header)
        {
            if (_header == null) return;
            _header.gameObject.SetActive(!string.IsNullOrEmpty(header));
            _header.text = header ?? "";
        }

        private void ApplyColorTheme(ColorTheme colorTheme)
        {
            Stylesheet stylesheet = StylesheetManager.GetStylesheet();
            bool dark = colorTheme == ColorTheme.Dark || colorTheme == ColorTheme.Background;
            Color background = colorTheme switch
            {
                ColorTheme.Dark => new Color32(40, 40, 48, 255),
                ColorTheme.Background => new Color32(24, 24, 32, 240),
                ColorTheme.Info => stylesheet.GetColor(StylableComponent.CviColor.Hover),
                ColorTheme.Primary => stylesheet.GetColor(StylableComponent.CviColor.Selected),
                ColorTheme.Warning => stylesheet.WarningColor,
                ColorTheme.Lavender => new Color32(226, 220, 255, 255),
                ColorTheme.Green => new Color32(214, 244, 222, 255),
                _ => stylesheet.GetColor(StylableComponent.CviColor.PanelColorRegular),
            };
            Color text = dark ? Color.white : stylesheet.GetColor(StylableComponent.CviColor.PrimaryText);
            if (_background != null) _background.color = background;
            if (_header != null) _header.color = text;
            if (_message != null) _message.color = text;
        }

        /// <summary>
        /// Builds a popup of type T the way the popup prefab is laid out: background, header, icon, message, an input
        /// field (hidden unless asked for) and one button. The popup manager uses it when no prefab is assigned.
        /// </summary>
        internal static T Build<T>(string name, Transform parent) where T : SynergyPopup
        {
            var root = new GameObject(name, typeof(RectTransform));
            root.SetActive(false);
            root.transform.SetParent(parent, false);
            Image background = root.AddComponent<Image>();
            T popup = root.AddComponent<T>();
            popup._background = background;
            popup._header = Child<TextMeshProUGUI>(root.transform, "Header");
            popup._messageTypeIcon = Child<Image>(root.transform, "Icon");
            popup._message = Child<TextMeshProUGUI>(root.transform, "Message");

            TMP_InputField input = Child<TMP_InputField>(root.transform, "Input");
            input.textComponent = Child<TextMeshProUGUI>(input.transform, "Text");
            input.gameObject.SetActive(false);
            popup._inputField = input;

            var buttons = new GameObject("Buttons", typeof(RectTransform)).transform;
            buttons.SetParent(root.transform, false);
            Button button = Child<Button>(buttons, "Button");
            button.targetGraphic = button.gameObject.AddComponent<Image>();
            Child<TextMeshProUGUI>(button.transform, "Text");
            button.gameObject.AddComponent<StylableButton>();
            popup._popupBtns.Add(button);
            return popup;
        }

        private static TComponent Child<TComponent>(Transform parent, string name) where TComponent : Component
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child.AddComponent<TComponent>();
        }
    }
}
