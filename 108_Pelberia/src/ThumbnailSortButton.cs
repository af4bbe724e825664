/*
 * Implements one entry in the thumbnail sort menu. Setup stores the sort mode, its default
 * direction, label and icon, and hooks the first Button found on this object or its children to
 * ApplySearch. ApplySearch forwards the mode and default direction to the owning dropdown's
 * ApplySort.
 */
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ThumbnailSortButton : MonoBehaviour
{
    [SerializeField] private TMP_Text _sortingModeLabel;
    [SerializeField] private Image _sortImage;
    
    private ThumbnailSortDropdown _sessionSortDropdown;

    private ThumbnailSortMode _sortMode;
    private bool _smallestFirstByDefault;

    public void Setup(ThumbnailSortDropdown sessionSortDropdown, ThumbnailSortMode sortMode, string sortingModeName, bool smallestFirstByDefault, Sprite icon)
    {
        _sessionSortDropdown = sessionSortDropdown;
        _sortMode = sortMode;
        _smallestFirstByDefault = smallestFirstByDefault;
        _sortingModeLabel.text = sortingModeName;
          
        // The icon is optional. It is applied and shown only when a sort image is assigned.
        if (_sortImage != null)
        {
            _sortImage.gameObject.SetActive(true);
            _sortImage.sprite = icon;
        }
          
        // GetComponentInChildren also checks this object. Each Setup call adds another listener,
        // so it is meant to run once per instance.
        Button btn = GetComponentInChildren<Button>();
        btn.onClick.AddListener(ApplySearch);
    }

    public void ApplySearch()
    {
        _sessionSortDropdown.ApplySort(_sortMode,_smallestFirstByDefault);
    }
}
