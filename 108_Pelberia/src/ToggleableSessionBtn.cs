/*
 * Implements one tab in the session bar. Setup stores the bar and makes a click call ActivateTab,
 * which reports this tab's mode to the bar. Highlight bolds and recolours the label, shows the
 * highlight bar and toggles the optional extra objects when the given mode matches this tab. Awake
 * hides the extra objects at start.
 */
using System.Collections.Generic;
using Common.CVI;
using Pelberia.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToggleableSessionBtn : MonoBehaviour
{
    [SerializeField] private BrowserMode _tabToActivate;
    [SerializeField] private Button _button;
    [SerializeField] private GameObject _hightLightBar;
    [SerializeField] private TMP_Text _textField;
    
    [Header("Optional")]
    [SerializeField] private List<GameObject> _additionalObjects;

    private ToggleableSessionBar _sessionBar;
    
    private void Awake()
    {
        // Only a null list is skipped here. An empty list just loops zero times.
        if(_additionalObjects == null) return;
        foreach (GameObject ao in _additionalObjects)
        {
            ao.SetActive(false);
        }
    }

    public void Setup(ToggleableSessionBar sessionBar)
    {
        _sessionBar = sessionBar;
        _button.onClick.AddListener(ActivateTab);
    }

    public void Highlight(BrowserMode mode)
    {
        // A tab is highlighted only when its own mode equals the mode passed in; all other tabs
        // are un-highlighted.
        bool highlight = _tabToActivate == mode;

        HighlightTabVisuals(highlight);
        HighlightAdditionalObjects(highlight);
    }

    private void HighlightAdditionalObjects(bool highlight)
    {
        if(_additionalObjects.IsNullOrEmpty()) return;
        foreach (GameObject ao in _additionalObjects)
        {
            ao.SetActive(highlight);
        }
    }

    private void HighlightTabVisuals(bool highlight)
    {
        if (_hightLightBar != null)
        {
            _hightLightBar.SetActive(highlight);
        }

        if (_textField != null)
        {
            _textField.fontStyle = highlight ? FontStyles.Bold : FontStyles.Normal;
            // The style colour is applied only when the label also carries a StylableText
            // component.
            var cviText = _textField.GetComponent<StylableText>();
            if (cviText != null)
            {
                cviText.TextColor = highlight
                    ? StylableComponent.CviColor.High
                    : StylableComponent.CviColor.Mid;
            }
        }
    }

    public void ActivateTab()
    {
        // Setup must have run first, because the click is routed through the stored bar.
        _sessionBar.ClickSessionBtn(this, _tabToActivate);
    }
}
