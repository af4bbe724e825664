using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Synergy.Shared;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// A component for each language tab. Stores a locale and when pressed alert FlagTabHolder that it has been clicked.
    /// Holds UI components to modify based on if the tab is active/clicked, highlighted or has variants.
    /// </summary>
    public class FlagTab : MonoBehaviour
    {
        [SerializeField] Button _button;
        [SerializeField] GameObject _hightLightBar;
        [SerializeField] Image _flag;
        [SerializeField] GameObject _variantDot;
        [SerializeField] GameObject _noVariantDot;

        string _locale;
        FlagTabHolder _flagHolder;

        public string Locale => _locale;

        public void Setup(FlagTabHolder flagHolder, string locale, Sprite flagSprite, string toolTip)
        {
            _flagHolder = flagHolder;
            _locale = locale;

            if (_flag != null)
            {
                _flag.sprite = flagSprite;
            }
            
            // Listener is added on every Setup, so calling Setup twice on one tab makes a click
            // select twice.
            _button.onClick.AddListener(ActivateTab);

            SynergyTooltipTrigger tooltip = GetComponent<SynergyTooltipTrigger>();

            if (tooltip != null)
            {
                tooltip.SetTooltip(toolTip);
            }
        }

        public void Highlight(string locale)
        {
            // Exactly one tab lights up when the holder passes the selected locale to every tab.
            bool highlight = _locale == locale;
            HighlightTabVisuals(highlight);
        }

        public void ActivateTab()
        {
            _flagHolder.SelectTab(this, _locale);
        }

        public void SetHasVariant(bool hasVariant)
        {
            // The two dots are exclusive: exactly one is shown.
            _variantDot.SetActive(hasVariant);
            _noVariantDot.SetActive(!hasVariant);
        }

        private void HighlightTabVisuals(bool highlight)
        {
            // The highlight bar is optional on the prefab.
            if (_hightLightBar != null)
            {
                _hightLightBar.SetActive(highlight);
            }
        }
    }
}
