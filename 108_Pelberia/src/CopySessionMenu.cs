/*
 * Runs the popup that duplicates a space under a new name. PopulateCopyView must run first. It
 * stores the space entry, pre-fills the name field with the space title plus " Copy", shows the
 * user name and preview, and focuses the name field. The copy button sends the stored file info
 * and the name currently typed to the space-list callback handler. It then hides the popup and
 * records an analytics event. The invisible button only hides the popup.
 */
using System.Collections.Generic;
using Pelberia.Common;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;

public class CopySessionMenu : MonoBehaviour
{
    [SerializeField] private Image _thumbnailHolder;
    [SerializeField] private RawImage _panoramaHolder;
    [SerializeField] private Button _invisibleBtn;
    [SerializeField] private Button _copySessionBtn;
    [SerializeField] private Button _editSessionNameBtn;
    [SerializeField] private TMP_Text _usernameText;
    [SerializeField] private TMP_InputField _copiedSessionNameText;

    /// <summary>
    /// Set by PopulateCopyView. OnSessionCopy reads it, so copying before any populate call has no
    /// entry to send.
    /// </summary>
    private ExistingSpaceDataEntry _existingSpaceData;
    
    private SpaceListState _spaceListState;
    
    private void Awake()
    {
        _copySessionBtn.onClick.AddListener(OnSessionCopy);
        _invisibleBtn.onClick.AddListener(CloseUI);
        _editSessionNameBtn.onClick.AddListener(EditSessionName);
        _spaceListState = SynergyStateManager.GetSingleton<SpaceListState>();
    }

    public void PopulateCopyView(ExistingSpaceDataEntry spaceData, string username, Sprite thumbnail, bool isPanorama)
    {
        // The name field is disabled here and re-enabled by EditSessionName at the end. Each
        // populate therefore ends with the field active and focused.
        RefreshUI();
        _existingSpaceData = spaceData;
        PopulateValues(spaceData.FileInfo.GetDisplayTitle() + " Copy", username, thumbnail, isPanorama);
        EditSessionName();
    }

    private void PopulateValues(string spaceDefaultName, string username, Sprite thumbnail, bool isPanorama)
    {
        _copiedSessionNameText.text = spaceDefaultName;
        _usernameText.text = username;

        // A panorama preview uses the sprite's texture in the RawImage, and a plain preview uses
        // the sprite itself. Only the matching holder is left visible.
        if (isPanorama)
        {
            _panoramaHolder.texture = thumbnail.texture;
        }
        else
        {
            _thumbnailHolder.sprite = thumbnail;
        }
        
        _panoramaHolder.gameObject.SetActive(isPanorama);
        _thumbnailHolder.gameObject.SetActive(!isPanorama);
    }

    private void OnSessionCopy()
    {
        // The name is read at click time, so any edits the user made to the pre-filled text are
        // used.
        _spaceListState.CallbackHandler.DuplicateSpaceEntry(_existingSpaceData.FileInfo, _copiedSessionNameText.text);
        CloseUI();
        
        new CustomAnalyticsEvent("SessionBrowser", new Dictionary<string, object>()
        {
            {"Action", "CopySpace"}
        });
    }

    private void EditSessionName()
    {
        _copiedSessionNameText.enabled = true;
        _copiedSessionNameText.ActivateInputField();
        // Puts the caret after the pre-filled text without selecting it, so the user can append to
        // or trim the default name.
        _copiedSessionNameText.MoveToEndOfLine(false, false);
    }

    private void RefreshUI()
    {
        _copiedSessionNameText.enabled = false;
    }

    private void CloseUI()
    {
        // Hides the GameObject only. The button listeners from Awake stay attached for the next
        // time the popup is shown.
        gameObject.SetActive(false);
    }
}
