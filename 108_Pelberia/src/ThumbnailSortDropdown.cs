/*
 * Builds and drives the sort menu of a thumbnail browser. Setup stores the BrowserFrameState once,
 * subscribes to its sort mode and direction fields, and wires the open and close buttons. Cleanup
 * undoes these steps and also runs on destroy. ChangeSortLayout rebuilds the menu rows from a list
 * of mode descriptions and grows the menu height by each row's height. A chosen row calls
 * ApplySort, which passes the choice to the browser state's callback handler and closes the menu.
 */
using System.Collections.Generic;
using System.Linq;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.UI;

public class ThumbnailSortDropdown : MonoBehaviour
{
    /// <summary>
    /// Describes one menu row: its title, sort mode, whether it starts with smallest first, and its
    /// icon.
    /// </summary>
    [System.Serializable]
    public class SortModeDescription
    {
        public string Title;
        public ThumbnailSortMode Mode;
        public bool SmallestFirstByDefault;
        public Sprite Icon;

        public SortModeDescription(string title, ThumbnailSortMode mode, bool smallestFirstByDefault, Sprite icon)
        {
            Title = title;
            Mode = mode;
            SmallestFirstByDefault = smallestFirstByDefault;
            Icon = icon;
        }
    }
    
    [Header("Prefabs")]
    [SerializeField] private ThumbnailSortButton _sortBtnPrefab;
    
    [Header("References")]
    [SerializeField] private RectTransform _sortMenuRectTransform;
    [SerializeField] private Button _sortMenuOpenBtn;
    [SerializeField] private GameObject _sortMenuVisual;
    [SerializeField] private Transform _sortMenuList;
    [SerializeField] private Button _invisibleCloseBtn;
    
    private bool _isSortMenuOpen;
    
    /// <summary>
    /// Rows currently in the menu, rebuilt by ChangeSortLayout.
    /// </summary>
    private List<ThumbnailSortButton> _buttons = new List<ThumbnailSortButton>();

    private BrowserFrameState _browserState;
    /// <summary>
    /// Menu height with no rows, captured on the first Setup and used as the base when rows are
    /// re-added.
    /// </summary>
    private float _heightOnStart;

    public void Setup(BrowserFrameState browserState)
    {
        // Zero marks "not captured yet". Later Setup calls keep the first value, even after rows
        // have enlarged the menu.
        if (_heightOnStart == 0f)
        {
            _heightOnStart = _sortMenuRectTransform.sizeDelta.y;
        }
        
        // Subscribes and adds listeners only when no state is held. After Cleanup clears
        // _browserState, the next Setup wires everything again.
        if (_browserState == null)
        {
            _browserState = browserState;
            SynergyStateManager.Subscribe<ThumbnailSortDropdown>(this, OnSortSelectionChanged,
                new StateFieldBase[] { _browserState.SortMode, _browserState.SortSmallestFirst });

            _sortMenuOpenBtn.onClick.AddListener(ToggleSortMenu);
            _invisibleCloseBtn.onClick.AddListener(CloseSortMenu);
        }
    }

    public void Cleanup()
    {
        SynergyStateManager.ClearAllSubscriptions<ThumbnailSortDropdown>(this);
        
        _sortMenuOpenBtn.onClick.RemoveListener(ToggleSortMenu);
        _invisibleCloseBtn.onClick.RemoveListener(CloseSortMenu);
        
        _browserState = null;
    }
    
    private void OnDestroy()
    {
        Cleanup();
    }

    private void OnSortSelectionChanged()
    {
    }

    public void ChangeSortLayout(List<SortModeDescription> sortModes)
    {
        // Destroy is deferred to the end of the frame, but the rows are dropped from _buttons at
        // once.
        foreach (Transform button in _sortMenuList.transform)
        {
            Destroy(button.gameObject);
        }
        _buttons.Clear();

        // Height is rebuilt from the base each time. Example: a base of 40 plus three 50-high rows
        // gives 190.
        _sortMenuRectTransform.sizeDelta = new Vector2(_sortMenuRectTransform.sizeDelta.x, _heightOnStart);

        foreach (var sortMode in sortModes)
        {
            ThumbnailSortButton newBtn = Instantiate(_sortBtnPrefab, _sortMenuList);
            newBtn.Setup(this, sortMode.Mode, sortMode.Title, sortMode.SmallestFirstByDefault, sortMode.Icon);
            _buttons.Add(newBtn);
            
            RectTransform btnRT = newBtn.GetComponent<RectTransform>();
            _sortMenuRectTransform.sizeDelta += new Vector2(0, btnRT.sizeDelta.y);
        }

        OnSortSelectionChanged();

        // When the current sort mode is not offered by the new list, the first listed mode and its
        // default direction are selected. An empty list changes nothing because of the emptiness
        // check.
        if (sortModes.All(sm => sm.Mode != _browserState.SortMode.Value)
            && !sortModes.IsNullOrEmpty())
        {
            _browserState.CallbackHandler?.SetSortMode(sortModes[0].Mode, sortModes[0].SmallestFirstByDefault);
        }
    }

    public void ApplySort(ThumbnailSortMode mode, bool smallestFirstByDefault)
    {
        // With no callback handler, the request is skipped but the menu still closes.
        _browserState.CallbackHandler?.SetOrToggleSortMode(mode, smallestFirstByDefault);
        CloseSortMenu();
    }
    
    private void ToggleSortMenu()
    {
        // The invisible close button is shown together with the menu, so a click outside the menu
        // hits it and closes the menu.
        _isSortMenuOpen = !_isSortMenuOpen;
        _sortMenuVisual.SetActive(_isSortMenuOpen);
        _invisibleCloseBtn.gameObject.SetActive(_isSortMenuOpen);
    }

    private void CloseSortMenu()
    {
        _isSortMenuOpen = false;
        _sortMenuVisual.SetActive(_isSortMenuOpen);
        _invisibleCloseBtn.gameObject.SetActive(_isSortMenuOpen);
    }
}
