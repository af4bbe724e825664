using UnityEngine;

namespace TorvoLia.Localization
{
    /// <summary>
    /// A script that shows the text of a translation key: it initialises itself when it starts and updates its
    /// text again each time the language changes.
    /// </summary>
    public abstract class BaseLocalizationMonoBehaviour : MonoBehaviour
    {
        public string Key;

        private LocalizationManager _subscribedManager;

        protected virtual void Start()
        {
            Initialize();
        }

        /// <summary>Listens for language changes on the current manager.</summary>
        public virtual void Initialize()
        {
            if (_subscribedManager != null) return;
            _subscribedManager = Core.LocalizationManager as LocalizationManager;
            if (_subscribedManager != null)
            {
                _subscribedManager.LanguageChanged += OnLanguageChanged;
            }
        }

        /// <summary>Subclasses write the key's text; the base has nothing to show.</summary>
        public virtual void UpdateLocalization()
        {
        }

        protected virtual void OnDestroy()
        {
            if (_subscribedManager != null)
            {
                _subscribedManager.LanguageChanged -= OnLanguageChanged;
                _subscribedManager = null;
            }
        }

        private void OnLanguageChanged(LanguageEnum language)
        {
            UpdateLocalization();
        }
    }
}
