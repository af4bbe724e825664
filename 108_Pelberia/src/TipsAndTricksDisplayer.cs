/*
 * Presents a browsable tips panel: it waits for the platform, tip and user state singletons, then
 * rebuilds its category buttons, tip buttons and detail view whenever the shared tip list changes.
 * Tips are grouped by category into a dictionary that drives both button rows. An optional
 * platform filter temporarily writes a filtered list into the shared tip state, rebuilds the
 * groups, then restores the full list. The window hides or reopens in response to content space
 * events and connection loss, depending on whether it is the lobby instance.
 */
using Synergy.SynergyAppState;
using Synergy.StateManager;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Synergy.Shared.TipsAndTricks;
using BelvoTo.Utilities;

/// <summary>
/// Provides a canvas for <see cref="TipsAndTricksManager"/> to present information
/// </summary>
public class TipsAndTricksDisplayer : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] TMP_Text _tipShortDescription;
    [SerializeField] TMP_Text _tipLongDescription;
    [SerializeField] TMP_Text _tipTitle;
    [SerializeField] TMP_Text _subCategorytitle;
    [SerializeField] RawImage _tipImage;
    [SerializeField] Transform _mainCategories;
    [SerializeField] Transform _subCategories;
    [SerializeField] RectTransform _detailTipContentList;
    [SerializeField] Button _closeButton;
    [SerializeField] Button _closeWindowBackgroundBtn;
    [SerializeField] Toggle _platformSpecificTogglebutton;

    [Header("Prefabs")]
    [SerializeField] GameObject _buttonPrefab;

    [Header("State")]
    [SerializeField] private bool _isLobbyTipsAndTricks = false;

    TipsManager _tipsManager;
    TipState _tipState;
    PlatformState _platformState;
    SynergyUserState _userState;
    /// <summary>
    /// Maps each category to its tips and is rebuilt from scratch on every SortCategories call.
    /// </summary>
    readonly Dictionary<string, List<Tip>> _tipsDictionary = new Dictionary<string, List<Tip>>();

    /// <summary>
    /// Unfiltered list captured on each tips update, used to restore the shared state after
    /// platform filtering.
    /// </summary>
    private List<Tip> _allTipsList;

    /// <summary>
    /// The tip in the detail panel, compared in image callbacks so that late images for earlier
    /// selections are dropped.
    /// </summary>
    Tip _currentTip;

    /// <summary>
    /// Texture created and owned here, destroyed when replaced or when the component is destroyed.
    /// </summary>
    private Texture2D _loadedTipTexture;

    /// <summary>
    /// The three state singletons are awaited first and subscriptions come last, so the handlers
    /// never run before their state fields are set.
    /// </summary>
    async void Start()
    {
        _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
        _tipState = await SynergyStateManager.GetSingletonAsync<TipState>(this);
        _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);

        _tipsManager = FindObjectOfType<TipsManager>();

        if (_closeButton != null) _closeButton.onClick.AddListener(Button_Close);
        if (_closeWindowBackgroundBtn != null) _closeWindowBackgroundBtn.onClick.AddListener(Button_Close);

        ContentSpaceManager.Instance.OnContentSpaceActivatedEvent += RoomJoined;
        ContentSpaceManager.Instance.OnContentSpaceDeactivatedEvent += RoomLeft;

        ResetDetailsUi();
        _platformSpecificTogglebutton.onValueChanged.AddListener((value) => PlatformSpecificTipsToggleChanged());

        SynergyStateManager.Subscribe(this, OnTipsReceived, _tipState.Tips);
        SynergyStateManager.Subscribe(this, OnConnectionState, _userState.PhotonState);
    }

    private void OnConnectionState()
    {
        // Hides only on a full disconnect, and never for the lobby instance.
        if (_userState.PhotonState.Value == SynergyUserState.PhotonConnectionState.disconnected && !_isLobbyTipsAndTricks)
        {
            HideWindow();
        }
    }

    void OnTipsReceived()
    {
        if (_tipState?.Tips.Value == null)
            return;

        // Captured before any filtering so the full list can be restored later.
        _allTipsList = _tipState.Tips.Value.tips;
        SortCategories(() =>
        {
            // The callback runs after the category buttons exist; with no categories nothing is
            // selected and the panel stays blank.
            if (_tipsDictionary.Keys.Count > 0)
            {
                // If the toggle is already on, the filter is applied before the first selection,
                // which rebuilds the categories a second time.
                if (_platformSpecificTogglebutton.isOn)
                    SortListForPlatformSpecificTips();
                ClickFirstTip();
            }
        });
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame in Unity, so old buttons may still exist while
    /// the new ones are spawned and the callback runs.
    /// </summary>
    void SortCategories(Action callback = null)
    {
        // Delete old categories
        foreach (Transform child in _mainCategories.transform)
            Destroy(child.gameObject);

        _tipsDictionary.Clear();

        // Categories
        if (_tipState.Tips.Value.tips != null)
        {
            foreach (Tip tip in _tipState.Tips.Value.tips)
            {
                // The first pass creates one key per distinct category and the second fills it.
                // For example, A and C in "Movement" and B in "Audio" give Movement:[A,C] and
                // Audio:[B], so no list is ever empty.
                if (!_tipsDictionary.ContainsKey(tip.category) && tip != null)
                {
                    _tipsDictionary.Add(tip.category, new List<Tip>());
                }
            }

            foreach (Tip tip in _tipState.Tips.Value.tips)
            {
                _tipsDictionary[tip.category].Add(tip);
            }
        }

        SpawnCategoryButtons(callback);
        // Puts the full list back into the shared state after grouping, so a filtered list written
        // by SortListForPlatformSpecificTips never persists.
        _tipState.Tips.Value.tips = _allTipsList;
    }

    void SpawnCategoryButtons(Action callback = null)
    {
        foreach (string category in _tipsDictionary.Keys)
        {
            GameObject buttonGo = Instantiate(_buttonPrefab);
            buttonGo.transform.SetParent(_mainCategories);
            buttonGo.transform.localPosition = Vector3.zero;
            buttonGo.transform.localScale = Vector3.one;
            buttonGo.transform.rotation = _mainCategories.rotation;

            Button button = buttonGo.GetComponentInChildren<Button>();
            // Each new button joins the category toggle group, and the group's toggle list is
            // reset and FirstToggle set on every iteration.
            buttonGo.GetComponentInChildren<ToggleButton>()._toggleGroup = _mainCategories.GetComponent<ToggleButtonGroup>();
            _mainCategories.GetComponent<ToggleButtonGroup>()._toggles = new List<ToggleButton>();
            _mainCategories.GetComponent<ToggleButtonGroup>().FirstToggle = true;
            button.onClick.AddListener(() => OnCategoryClicked(category));

            buttonGo.GetComponentInChildren<TMP_Text>().text = category;
        }

        callback?.Invoke();
    }

    private void OnPlatformToggleValueChanged(bool value) { PlatformSpecificTipsToggleChanged(); }

    /// <summary>
    /// Rebuilds the tip buttons for one category and shows its first tip; the category must be a
    /// key in _tipsDictionary.
    /// </summary>
    void SelectCategory(string category)
    {
        foreach (Transform child in _subCategories.transform)
            Destroy(child.gameObject);

        _subCategorytitle.text = category;

        foreach (Tip tip in _tipsDictionary[category])
        {
            GameObject buttonGo = Instantiate(_buttonPrefab);
            buttonGo.transform.SetParent(_subCategories);
            buttonGo.transform.localPosition = Vector3.zero;
            buttonGo.transform.localScale = Vector3.one;
            buttonGo.transform.rotation = _subCategories.rotation;

            buttonGo.GetComponentInChildren<ToggleButton>()._toggleGroup = _subCategories.GetComponent<ToggleButtonGroup>();
            _subCategories.GetComponent<ToggleButtonGroup>()._toggles = new List<ToggleButton>();
            _subCategories.GetComponent<ToggleButtonGroup>().FirstToggle = true;

            // Change label
            buttonGo.GetComponentInChildren<TMP_Text>().text = tip.title;

            // Handle click
            buttonGo.GetComponentInChildren<Button>().onClick.AddListener(() => OnTipClicked(tip));
        }

        DefaultTopTip(category);
    }

    void OnCategoryClicked(string category)
    {
        SelectCategory(category);

        new CustomAnalyticsEvent("TipDisplayer", new Dictionary<string, object>()
        {
            { "CategoryChosen", category }
        });
    }

    void SelectTip(Tip tip)
    {
        ResetDetailsUi();

        _currentTip = tip;

        _tipsManager.GetTipsImage(tip.image,
            (imageData) =>
            {
                // Drops the image if another tip was selected before this download finished.
                if (_currentTip == tip)
                {
                    // The 2x2 size is only a placeholder; LoadImage resizes the texture to the
                    // decoded image.
                    Texture2D imageTexture = new Texture2D(2, 2);
                    imageTexture.LoadImage(imageData);

                    // Releases the previous texture so replaced images do not accumulate.
                    if (_loadedTipTexture != null) Destroy(_loadedTipTexture);
                    _loadedTipTexture = imageTexture;
                    _tipImage.texture = imageTexture;
                    _tipImage.enabled = true;
                }
            },
            null
        );

        _tipTitle.text = tip.title;
        _tipShortDescription.text = tip.shortDescription;
        // A null long description is shown as empty text.
        _tipLongDescription.text = tip.longDescription ?? "";

        // Forces the layout to update now so the content size matches the new text in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_detailTipContentList);
    }

    void OnTipClicked(Tip tip)
    {
        SelectTip(tip);
        new CustomAnalyticsEvent("TipDisplayer", new Dictionary<string, object>()
        {
            {  "TipClicked", new Dictionary<string,object>() { {"Id", tip.id}, { "Title", tip.title } } }
        });
    }

    void ResetDetailsUi()
    {
        _tipImage.enabled = false;
        _tipImage.texture = null;

        _tipShortDescription.text = "";
        _tipLongDescription.text = "";
        _tipTitle.text = "";
    }

    /// <summary>
    /// Selects the first category key and its first tip; with an empty dictionary it does nothing.
    /// </summary>
    void ClickFirstTip()
    {
        if (_tipsDictionary.Count == 0)
            return;

        string firstCategory = _tipsDictionary.Keys.First();

        SelectCategory(firstCategory);
        SelectTip(_tipsDictionary[firstCategory].First());
    }

    void DefaultTopTip(string category)
    {
        SelectTip(_tipsDictionary[category].First());
    }

    void OnDestroy()
    {
        // Unsubscribes only when a manager instance is still available.
        if (ContentSpaceManager.SafeInstance != null)
        {
            ContentSpaceManager.SafeInstance.OnContentSpaceActivatedEvent -= RoomJoined;
            ContentSpaceManager.SafeInstance.OnContentSpaceDeactivatedEvent -= RoomLeft;
        }

        SynergyStateManager.ClearAllSubscriptions(this);

        // Frees the last texture this component created.
        if (_loadedTipTexture != null) Destroy(_loadedTipTexture);
    }

    void Button_Close() { HideWindow(); }

    // When someone joins a room close the window 
    void RoomJoined() { HideWindow(); }

    /// <summary>
    /// The lobby instance reappears when a content space is left, while others stay hidden.
    /// </summary>
    void RoomLeft()
    {
        if (_isLobbyTipsAndTricks)
        {
            OpenWindow();
        }
        else
        {
            HideWindow();
        }
    }

    void SortListForPlatformSpecificTips()
    {
        // Works on a copy of the current state list and iterates over a snapshot, so removing tips
        // does not disturb the loop. For example, with [A,B,C] where only B is excluded on this
        // platform, the result is [A,C].
        List<Tip> tempList = new List<Tip>(_tipState.Tips.Value.tips);
        foreach (Tip tip in tempList.ToList())
        {
            // The platform type from PlatformState is cast to PlatformState.Type for the inclusion
            // check.
            if (!(_tipsManager.IsTipIncludedOnPlatform(tip, (PlatformState.Type)_platformState.PlatformType)))
            {
                tempList.Remove(tip);
            }
        }
        // The filtered list is stored in state only long enough for SortCategories to group it.
        _tipState.Tips.Value.tips = tempList;
        SortCategories();
    }

    /// <summary>
    /// Turning the toggle off regroups the full list, and turning it on filters by platform. Both
    /// paths then select the first tip and log the toggle state and platform. It returns early
    /// until tips have arrived.
    /// </summary>
    public void PlatformSpecificTipsToggleChanged()
    {
        if (_tipState?.Tips.Value == null || _allTipsList == null)
            return;

        if (!_platformSpecificTogglebutton.isOn)
        {
            _tipState.Tips.Value.tips = _allTipsList;
            SortCategories();
        }
        else
        {
            SortListForPlatformSpecificTips();
        }

        ClickFirstTip();
        new CustomAnalyticsEvent("TipDisplayer", new Dictionary<string, object>() { { "CurrentPlatformToggled", new Dictionary<string, object>() { { "On", _platformSpecificTogglebutton.isOn }, { "Platform", _platformState.PlatformType.ToString() } } } });
    }

    public void HideWindow()
    {
        gameObject.SetActive(false);
    }

    public void OpenWindow()
    {
        gameObject.SetActive(true);
    }
}
