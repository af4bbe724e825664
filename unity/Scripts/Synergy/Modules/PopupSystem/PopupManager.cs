using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelvoTo.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Synergy.Modules.PopupSystem
{
    /// <summary>
    /// Opens the app's popups on the popup canvas (or under a given parent): request popups with a header, message
    /// and buttons, fade popups that close themselves, progress spinners, input popups and custom popup prefabs.
    /// It keeps the open ones, so they can be closed by id or all at once. Popups without an assigned prefab are
    /// built with the prefab's layout.
    /// </summary>
    public class PopupManager : MonoSingleton<PopupManager>
    {
        /// <summary>What a popup tells; it picks the popup's icon and its colour.</summary>
        public enum MessageType
        {
            Info,
            INFO,
            Information,
            NORMAL,
            Secondary,
            Question,
            Input,
            NeutralConfirmation,
            PROMPT_RENAME_PROJECT,
            PROMPT_COPY_PROJECT,
            Warning,
            Important,
            AlertTriangle,
            Error,
            ERROR,
            ErrorAlert,
            Critical,
            CriticalError,
            CrashRelated,
            Negative,
            BLOCKING_DELETE_PROJECT,
            Success,
            SUCCESS,
            Confirm,
            Save,
            SPACE_FEATURED,
            SPACE_UNFEATURED,
        }

        internal enum MessageCategory
        {
            Neutral,
            Warning,
            Error,
            Success,
        }

        /// <summary>Canvas units per metre of a popup's size.</summary>
        internal const float UnitsPerMeter = 1000f;

        /// <summary>Height of a row (input field, button row) in canvas units.</summary>
        internal const float LineHeight = 40f;

        private const float ForwardDistance = 1f;

        [SerializeField] private PelberiaPopup _requestPopupPrefab;
        [SerializeField] private SynergyPopup _fadePopupPrefab;
        [SerializeField] private SynergyPopup _progressSpinnerPrefab;
        [SerializeField] private SynergyPopup _inputPopupPrefab;
        [SerializeField] private Transform _popupCanvas;

        private readonly List<SynergyPopup> _openPopups = new List<SynergyPopup>();

        /// <summary>The popups open now, oldest first.</summary>
        public IReadOnlyList<SynergyPopup> OpenPopups => _openPopups;

        /// <summary>Makes sure the popup canvas exists for the space now active.</summary>
        public void SetupPopupSystem()
        {
            if (_popupCanvas != null) return;
            var canvasObject = new GameObject("PopupCanvas", typeof(RectTransform));
            canvasObject.transform.SetParent(transform, false);
            Canvas canvas = canvasObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 1000;
            _popupCanvas = canvasObject.transform;
        }

        /// <summary>
        /// A popup with a header, message and buttons. It is the standard request popup, unless the settings name
        /// another prefab; such a popup is not a PelberiaPopup and null is returned for it.
        /// </summary>
        public PelberiaPopup CallRequestPopup(RequestPopupSettings settings)
        {
            return OpenRequestPopup(settings) as PelberiaPopup;
        }

        private SynergyPopup OpenRequestPopup(RequestPopupSettings settings)
        {
            SynergyPopup prefab = settings.PrefabOverride != null ? settings.PrefabOverride : _requestPopupPrefab;
            SynergyPopup popup = prefab != null ? Create(prefab, settings, "RequestPopup") : Create<PelberiaPopup>(null, settings, "RequestPopup");
            popup.SetHeader(settings.Header);
            popup.SetMessageType(settings.MessageType, settings.Sprite);
            popup.SetupPopup(0.48f, 0.15f, settings.TextAlignment, settings.ColorTheme, settings.Message);
            popup.SetupPopupButtons(settings.Buttons);
            popup.ScalePopupWithText();
            popup.CallCustomPopup(null, settings);
            return popup;
        }

        /// <summary>A request popup whose task ends with the index of the button pressed, or -1 if it closed otherwise.</summary>
        public Task<int> CallRequestPopupAsync(RequestPopupSettings settings)
        {
            var result = new TaskCompletionSource<int>();
            WrapButtons(settings, index => result.TrySetResult(index));
            SynergyPopup popup = OpenRequestPopup(settings);
            popup.OnPopupClose += _ => result.TrySetResult(-1);
            return result.Task;
        }

        /// <summary>A short message without a header that fades out after its ActiveTime.</summary>
        public SynergyPopup CallFadePopup(PopupSettings settings)
        {
            SynergyPopup popup = Create(_fadePopupPrefab, settings, "FadePopup");
            popup.SetHeader((settings as RequestPopupSettings)?.Header);
            popup.SetMessageType(settings.MessageType, settings.Sprite);
            popup.SetupPopup(0.3f, 0.06f, TextAlignment.Center, settings.ColorTheme, settings.Message);
            popup.SetupPopupButtons(settings.Buttons);
            popup.ScalePopupWithText();
            popup.CallCustomPopup(null, settings);
            popup.StartCoroutine(popup.FadeAndClose(settings.ActiveTime));
            return popup;
        }

        /// <summary>A message with a spinner and no buttons, open until its caller closes it.</summary>
        public SynergyPopup CallProgressSpinner(string message, bool displayBlockingBackground = true,
            SynergyPopup.ColorTheme colorTheme = SynergyPopup.ColorTheme.Dark, Transform parentTransform = null, string id = null)
        {
            var settings = new PopupSettings
            {
                Message = message,
                ColorTheme = colorTheme,
                ParentTransform = parentTransform,
                BlockingBackgroundSettings = new BlockingBackgroundSettings { DisplayBlockingBackground = displayBlockingBackground },
            };
            SynergyPopup popup = Create(_progressSpinnerPrefab, settings, "ProgressSpinner");
            popup.IsProgressSpinner = true;
            popup.Id = id;
            popup.SetHeader(null);
            popup.SetupPopup(0.3f, 0.1f, TextAlignment.Center, colorTheme, message);
            popup.SetupPopupButtons(null);
            popup.CallCustomPopup(null, settings);
            return popup;
        }

        public bool IsShowingProgressPopups()
        {
            return _openPopups.Any(p => p != null && p.IsProgressSpinner);
        }

        /// <summary>A popup with a text field: onInputChanged hears the text as it is typed, the buttons act as in a request popup.</summary>
        public SynergyPopup CallInputPopup(string header, string defaultText, Action<string> onInputChanged, MessageType messageType,
            List<PopupButton> buttons, SynergyPopup.ColorTheme colorTheme = SynergyPopup.ColorTheme.Light, string id = null)
        {
            return OpenInputPopup(header, defaultText, onInputChanged, messageType, buttons, colorTheme, null, id);
        }

        public SynergyPopup CallInputPopupWithParent(string header, string defaultText, Action<string> onInputChanged, MessageType messageType,
            List<PopupButton> buttons, Transform parent)
        {
            return OpenInputPopup(header, defaultText, onInputChanged, messageType, buttons, SynergyPopup.ColorTheme.Light, parent, null);
        }

        /// <summary>An input popup whose task ends with the text when a button other than the first (cancel) is pressed, else null.</summary>
        public Task<string> CallInputPopupAsync(string header, string defaultText, MessageType messageType, List<PopupButton> buttons,
            SynergyPopup.ColorTheme colorTheme = SynergyPopup.ColorTheme.Light, string id = null)
        {
            var result = new TaskCompletionSource<string>();
            string text = defaultText;
            var settings = new PopupSettings { Buttons = buttons };
            WrapButtons(settings, index => result.TrySetResult(index > 0 ? text : null));
            SynergyPopup popup = OpenInputPopup(header, defaultText, input => text = input, messageType, settings.Buttons, colorTheme, null, id);
            popup.OnPopupClose += _ => result.TrySetResult(null);
            return result.Task;
        }

        /// <summary>Opens a copy of a custom popup prefab and lets it set itself up from the callbacks and settings.</summary>
        public SynergyPopup CallCustomPopup(Transform popupPrefab, List<Action> callbacks, PopupSettings settings = null)
        {
            SynergyPopup prefab = popupPrefab.GetComponent<SynergyPopup>();
            SynergyPopup popup = Create(prefab, settings ?? new PopupSettings(), popupPrefab.name);
            popup.CallCustomPopup(callbacks, settings);
            return popup;
        }

        public void ClosePopupsWithIdPrefix(string idPrefix)
        {
            foreach (SynergyPopup popup in _openPopups.ToArray())
            {
                if (popup != null && popup.Id != null && popup.Id.StartsWith(idPrefix))
                {
                    popup.ClosePopup();
                }
            }
        }

        public void ClearPopups()
        {
            foreach (SynergyPopup popup in _openPopups.ToArray())
            {
                if (popup != null) popup.ClosePopup();
            }
            _openPopups.Clear();
        }

        internal void Register(SynergyPopup popup)
        {
            if (_openPopups.Contains(popup)) return;
            _openPopups.Add(popup);
            popup.OnPopupClose += closed =>
            {
                _openPopups.Remove(closed);
                if (closed != null) Destroy(closed.gameObject);
            };
        }

        internal static MessageCategory GetMessageTypeCategory(MessageType messageType)
        {
            switch (messageType)
            {
                case MessageType.Warning:
                case MessageType.Important:
                case MessageType.AlertTriangle:
                    return MessageCategory.Warning;
                case MessageType.Error:
                case MessageType.ERROR:
                case MessageType.ErrorAlert:
                case MessageType.Critical:
                case MessageType.CriticalError:
                case MessageType.CrashRelated:
                case MessageType.Negative:
                case MessageType.BLOCKING_DELETE_PROJECT:
                    return MessageCategory.Error;
                case MessageType.Success:
                case MessageType.SUCCESS:
                case MessageType.Confirm:
                case MessageType.Save:
                case MessageType.SPACE_FEATURED:
                    return MessageCategory.Success;
                default:
                    return MessageCategory.Neutral;
            }
        }

        private SynergyPopup OpenInputPopup(string header, string defaultText, Action<string> onInputChanged, MessageType messageType,
            List<PopupButton> buttons, SynergyPopup.ColorTheme colorTheme, Transform parent, string id)
        {
            var settings = new PopupSettings { MessageType = messageType, Buttons = buttons, ColorTheme = colorTheme, ParentTransform = parent };
            SynergyPopup popup = Create(_inputPopupPrefab, settings, "InputPopup");
            popup.Id = id;
            popup.SetHeader(header);
            popup.SetMessageType(messageType, null);
            popup.SetupPopup(0.48f, 0.15f, TextAlignment.Left, colorTheme, "");
            popup.SetupInput(defaultText, onInputChanged);
            popup.SetupPopupButtons(buttons);
            popup.ScalePopupWithText();
            popup.CallCustomPopup(null, settings);
            return popup;
        }

        /// <summary>Replaces the settings' buttons by copies that also report their index.</summary>
        private static void WrapButtons(PopupSettings settings, Action<int> onPressed)
        {
            settings.Buttons = (settings.Buttons ?? new List<PopupButton>()).Select((button, index) =>
                new PopupButton(button.Text, () =>
                {
                    button.OnPressed?.Invoke();
                    onPressed(index);
                }, button.ColorTheme)).ToList();
        }

        /// <summary>A copy of the prefab (or a built popup) placed as the settings say, behind a blocking background if asked.</summary>
        private T Create<T>(T prefab, PopupSettings settings, string name) where T : SynergyPopup
        {
            SetupPopupSystem();
            Transform parent = settings.ParentTransform != null ? settings.ParentTransform : _popupCanvas;

            GameObject blocker = null;
            if (settings.BlockingBackgroundSettings?.DisplayBlockingBackground == true)
            {
                blocker = new GameObject("BlockingBackground", typeof(RectTransform));
                blocker.transform.SetParent(parent, false);
                var rect = (RectTransform)blocker.transform;
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.sizeDelta = Vector2.zero;
                Image image = blocker.AddComponent<Image>();
                image.color = new Color(0f, 0f, 0f, 0.5f);
                image.raycastTarget = true;
                rect.offsetMax = settings.BlockingBackgroundSettings.OffsetMax;
                if (settings.BlockingBackgroundSettings.OverrideBlockingSprite != null)
                {
                    image.sprite = settings.BlockingBackgroundSettings.OverrideBlockingSprite;
                    image.color = Color.white;
                }
            }

            T popup = prefab != null ? Instantiate(prefab, parent) : SynergyPopup.Build<T>(name, parent);
            popup.name = name;
            popup.BlockingBackground = blocker;
            if (popup.transform is RectTransform rectTransform) Place(rectTransform, settings);
            return popup;
        }

        private static void Place(RectTransform rectTransform, PopupSettings settings)
        {
            rectTransform.anchorMin = settings.AnchorMin;
            rectTransform.anchorMax = settings.AnchorMax;
            rectTransform.anchoredPosition = new Vector2(0f, settings.OffsetY);
            Vector3 local = rectTransform.localPosition;
            rectTransform.localPosition = new Vector3(local.x, local.y, settings.OffsetZ);

            if (settings.OverridePosition == CanvasPosition.Forward && Camera.main != null)
            {
                Transform head = Camera.main.transform;
                rectTransform.position = head.position + head.forward * ForwardDistance;
                rectTransform.rotation = Quaternion.LookRotation(head.forward, Vector3.up);
            }
        }
    }
}
