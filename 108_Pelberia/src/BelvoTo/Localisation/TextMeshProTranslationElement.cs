/*
 * Writes the localized text for Key into a TextMeshProUGUI on the same GameObject, which
 * Initialize picks up before running the base setup and the first update. While no language is
 * active, a coroutine checks again at the end of each frame and calls UpdateLocalization once a
 * language has been set.
 */
using TorvoLia;
using TorvoLia.Localization;

using System.Collections;
using UnityEngine;
using TMPro;

namespace BelvoTo.Localisation
{
    public class TextMeshProTranslationElement : BaseLocalizationMonoBehaviour
    {
        public TextMeshProUGUI TextToLocalize;

        private LocalizationManager _localizationManager {
            get {
                return Core.LocalizationManager as LocalizationManager;
            }
        }

        public override void Initialize()
        {
            TextToLocalize = GetComponent<TextMeshProUGUI>();
            base.Initialize();
            UpdateLocalization();
        }

        public override void UpdateLocalization()
        {
            // The update is skipped when Core.LocalizationManager is missing or not a
            // LocalizationManager, since the cast then yields null.
            if (_localizationManager == null) return;

            if (_localizationManager.GetActiveLanguage() == LanguageEnum.None)
            {
                StartCoroutine(WaitAndUpdate());
                return;
            }

            base.UpdateLocalization();

            if (TextToLocalize != null)
            {
                TextToLocalize.text = _localizationManager.GetLocalizedText(Key);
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
