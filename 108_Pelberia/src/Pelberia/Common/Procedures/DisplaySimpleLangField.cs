using Pelberia.Common.JsonEditor;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Display node for a "simple" multi-lang element, prefixed with "lang_". Synthesizes the appropriate LanguageSetting node
    /// when doing "set" operations on it to maintain the "simple" interface while still being compatible with the
    /// "complex" structure (when necessary).
    /// This component AS WRITTEN does NOT support splitting an elements into multiple variants - trivial to add but I didn't need it.
    /// </summary>
    public class DisplaySimpleLangField : DisplaySpeechKeyField
    {
        [SerializeField] Button _variantsButton;
        [SerializeField] TextMeshProUGUI _variantsButtonText;
        [SerializeField] FlagTabHolder _flagTabHolder;

        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();
            _variantsButton.onClick.AddListener(OnVariantsButtonClicked);
            _flagTabHolder.OnLocaleChanged += LocaleChanged;
        }

        void LocaleChanged(string locale)
        {
            // Picking a locale closes the flag tabs.
            _flagTabHolder.gameObject.SetActive(false);
        }

        void OnVariantsButtonClicked()
        {
            _flagTabHolder.gameObject.SetActive(true);
        }

        public override void QuickUpdate()
        {
            base.QuickUpdate();
            // Each refresh hides the flag tabs again; the variants button shows them.
            _flagTabHolder.gameObject.SetActive(false);

            (int translatedCount, int allCount) = _speechField.GetTranslatedCount();
            // With one language or fewer there are no variants to choose, so the button is hidden.
            // Text reads e.g. "2/3".
            _variantsButton.transform.gameObject.SetActive(allCount > 1);
            _variantsButtonText.text = $"{translatedCount}/{allCount}";
        }

        protected override void SetTracker(TypeInstanceTracker tracker)
        {
            base.SetTracker(tracker); 
            // The speech field is keyed by the id without its prefix.
            _speechField.SetTracker(tracker, ProcedureIDSet.RemovePrefix(LastSetValue));
        }
    }
}
