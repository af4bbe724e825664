/*
 * Turns main-menu button data into on-screen buttons: MainMenuButtonData carries the title,
 * callback, sprite, subtitle, permission flag and an optional session provider, and
 * MainMenuButtonDisplay applies them to its button, image, subtitle and effect. Each AssignValues
 * call rebinds the display's handlers, unsubscribing from the previous data and from the static
 * live-session-count event before subscribing again. OnDestroy removes both subscriptions.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BelvoTo.ContentSystem.GenericBrowser;

namespace Pelberia.Common
{
    public class MainMenuButtonData : SingleButtonData
    {
        public Sprite Sprite;
        public string Subtitle;
        public SessionProvider SessionProvider;
        public bool UserHasPermissions;

        /// <summary>
        /// The base Init stores size, title, callback and interactable. sessionProvider defaults to
        /// null, which later hides the live session counter.
        /// </summary>
        public virtual void Init(Vector2 size, string title, string subtitle, UnityAction callback, bool interactable, bool hasPermission, Sprite sprite, SessionProvider sessionProvider = null)
        {
            base.Init(size, title, callback, interactable);
            Sprite = sprite;
            Subtitle = subtitle;
            SessionProvider = sessionProvider;
            UserHasPermissions = hasPermission;
        }

        /// <summary>
        /// Returns true for every instance of this type.
        /// </summary>
        public override bool CountsAsContent
        {
            get { return true; }
        }
    }

    public class MainMenuButtonDisplay : SingleElementDisplay<MainMenuButtonData>
    {
        [SerializeField] private Button _button;
        [SerializeField] private Image _image;
        [SerializeField] private TMP_Text _subtitle;
        [SerializeField] private MainMenuButtonEffect _buttonEffect;
        [SerializeField] private GameObject _handheldOnly;
        [SerializeField] private TMP_Text _sessionCount;

        private SessionProvider _sessionProvider;
        private MainMenuButtonData _data;
        
        public override void AssignValues(MainMenuButtonData data, bool first = true)
        {
            base.AssignValues(data, first);
            // Clearing first means a reused display calls only the current data's callback, not
            // every callback it was ever given.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(data.Callback);
            _button.interactable = data.Interactable;
            _image.sprite = data.Sprite;
            // Non-interactable buttons get the greyscale material, and null restores the default
            // UI material.
            _image.material = (data.Interactable ? null : _greyscaleMat);

            // _handheldOnly is optional and shows only for non-interactable buttons. GetComponent
            // expects a HandheldOnlyInfo on it.
            if (_handheldOnly != null)
            {
                _handheldOnly.SetActive(!data.Interactable);
                _handheldOnly.GetComponent<HandheldOnlyInfo>().Setup(data.UserHasPermissions);
            }
            _subtitle.text = data.Subtitle;
            // OnInteractableChanged reads _data, so the old data's handler is removed before _data
            // is replaced. After that, changes on the old data no longer reach this button.
            if (_data != null)
            {
                _data.InteractableChanged -= OnInteractableChanged;
            }
            _data = data;
            data.InteractableChanged += OnInteractableChanged;
            _buttonEffect.InitializeEffect(_button, data);

            // Removing before adding keeps at most one subscription to the static event across
            // repeated AssignValues calls. Removing a handler that is absent does nothing.
            SessionBrowser.OnLiveSessionCountUpdated -= UpdateLiveEntryCount;
            if (data.SessionProvider != null)
            {
                SessionBrowser.OnLiveSessionCountUpdated += UpdateLiveEntryCount;
                _sessionCount.gameObject.SetActive(true);
            }
            else
            {
                _sessionCount.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only the button's interactable flag follows the change. Material and handheld hint keep
        /// the state set in AssignValues.
        /// </summary>
        private void OnInteractableChanged()
        {
            _button.interactable = _data.Interactable;
        }

        private void OnDestroy()
        {
            SessionBrowser.OnLiveSessionCountUpdated -= UpdateLiveEntryCount;
            if (_data != null)
            {
                _data.InteractableChanged -= OnInteractableChanged;
            }
        }

        private void UpdateLiveEntryCount(int count)
        {
            _sessionCount.text = count.ToString();
        }
    }
}
