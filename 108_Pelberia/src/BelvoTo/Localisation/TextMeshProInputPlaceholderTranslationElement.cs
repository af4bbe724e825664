/*
 * Shows the localized text for Key in the placeholder of a TMP input field taken from the same
 * GameObject during Initialize. While the shared localization manager reports no active language,
 * the update is handed to a coroutine that checks at the end of each frame and calls
 * UpdateLocalization again once a language is set.
 */
using TorvoLia;
using TorvoLia.Localization;

using System.Collections;
using UnityEngine;
using TMPro;

namespace BelvoTo.Localisation
{
    public class TextMeshProInputPlaceholderTranslationElement : BaseLocalizationMonoBehaviour
    {
        public TMP_InputField InputField;

        private LocalizationManager _localizationManager {
            get {
                return Core.LocalizationManager as LocalizationManager;
            }
        }

        public override void Initialize()
        {
            InputField = GetComponent<TMP_InputField>();
            base.Initialize();
            UpdateLocalization();
        }

        public override void UpdateLocalization()
        {
            if (_localizationManager.GetActiveLanguage() == LanguageEnum.None)
            {
                StartCoroutine(WaitAndUpdate());
                return;
            }

            base.UpdateLocalization();

            if (InputField != null)
            {
                // The placeholder graphic must carry a TextMeshProUGUI, because GetComponent here
                // is not null-checked before .text is set.
                InputField.placeholder.GetComponent<TextMeshProUGUI>().text = _localizationManager.GetLocalizedText(Key);
            }
        }

        private IEnumerator WaitAndUpdate()
        {
            while (_localizationManager.GetActiveLanguage() == LanguageEnum.None)
            {
                yield return new WaitForEndOfFrame();
            }

            UpdateLocalization();
        }

    }
}
