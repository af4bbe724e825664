/*
 * Offers the user a suggested space to join. RunKioskMode resets the panel, caches the backend,
 * session and storage objects, and requests the newest file info for the space id. OnSpaceReady
 * cancels for non-authors unless the space is tagged as training. Otherwise it shows the space
 * name and Go button and loads the thumbnail. Go, or OK in the confirm popup, fires the accept
 * callback and starts a session. The popup's cancel button fires the cancel callback. A failed
 * fetch also calls the cancel callback.
 */
using System;
using System.Collections.Generic;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;

public class KioskMode : MonoBehaviour
{
    [Header("General")] 
    [SerializeField] private GameObject _mainUI;
    [SerializeField] private GameObject _confirmClosePopup;
    
    [Header("Main UI")]
    [SerializeField] private TMP_Text _txtHeader;
    [SerializeField] private TMP_Text _txtSpaceName;
    [SerializeField] private GameObject _thumbnailLoader;
    [SerializeField] private GameObject _thumbnailHolder;
    [SerializeField] private RawImage _thumbnailImage;
    [SerializeField] private Button _BtnGo;
    [SerializeField] private Button _BtnClose;
    
    [Header("Popup UI")]
    [SerializeField] private Button _BtnPopupOK;
    [SerializeField] private Button _BtnPopupCancelKioskMode;

    private StorageManager _storageManager;
    private SynergyBackendUserSettings _userBackendState;
    private SynergySessionState _sessionState;

    /// <summary>
    /// Null until OnSpaceReady succeeds. BtnGoToKioskSpace returns early while it is null, so Go
    /// does nothing during a fetch.
    /// </summary>
    private BackendFileInfo _spaceInfo;
    /// <summary>
    /// Texture created for the latest thumbnail. It is destroyed when a newer one replaces it.
    /// </summary>
    private Texture2D _thumbnailTexture;
    private Action _onCancelKioskMode;
    private Action _onAcceptKioskMode;

    /// <summary>
    /// Go and the popup's OK button are both wired to the same join method.
    /// </summary>
    private void Start()
    {
        _BtnGo.onClick.AddListener(BtnGoToKioskSpace);
        _BtnClose.onClick.AddListener(BtnRunConfirmPopup);
        _BtnPopupOK.onClick.AddListener(BtnGoToKioskSpace);
        _BtnPopupCancelKioskMode.onClick.AddListener(UserCancelKioskMode);
    }

    public void RunKioskMode(string spaceId, Action onCancelKioskMode, Action onAcceptKioskMode)
    {
        SetHeader();
        ShowUI(false);
        
        // Cleared on every run, so a stale space from an earlier run cannot be joined while the
        // new fetch is pending.
        _spaceInfo = null;
        _onCancelKioskMode = onCancelKioskMode;
        _onAcceptKioskMode = onAcceptKioskMode;
        _userBackendState = SynergyStateManager.GetSingleton<SynergyBackendUserSettings>();
        _sessionState = SynergyStateManager.GetSingleton<SynergySessionState>();
        _storageManager = MonoSingleton<ContentSpaceManager>.Instance.StorageManager;

        // initialize the UI for users that will see the kiosk 
        if (PermissionManager.AuthorOrHigher())
        {
            // Only authors or higher see the panel during the fetch. Other users see nothing until
            // OnSpaceReady decides.
            ShowUI(true);
            RunWaitUI();

            // Drops the previous thumbnail reference and shows the loader until the new thumbnail
            // arrives.
            _thumbnailImage.texture = null;
            _thumbnailHolder.SetActive(false);
            _thumbnailLoader.SetActive(true);
        }

        _storageManager.GetNewestFileInfo(spaceId, OperationPriority.High, OnSpaceReady, OnSpaceFetchError);
    }

    private void OnSpaceReady(BackendFileInfo fileInfo)
    {
        // Example: a non-author given a space without the training tag gets a hidden panel and the
        // cancel callback, and no thumbnail is requested.
        if (!PermissionManager.AuthorOrHigher() && !TagDefinitions.IsTrainingSpace(fileInfo))
        {
            ShowUI(false);
            CancelKioskMode();
            return;
        }
        
        ShowUI(true);
        // RunWaitUI hides the Go button, so it is shown again on the next line once file info is
        // stored.
        RunWaitUI();

        _BtnGo.gameObject.SetActive(true);

        _spaceInfo = fileInfo;
        _txtSpaceName.text = _spaceInfo.GetDisplayTitle();
      
        _storageManager.GetThumbnail(
            _spaceInfo, 
            bytes =>
            {
                // The 2x2 size is only a starting size. LoadImage resizes the texture to match the
                // decoded image bytes.
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);

                // Destroys the texture from an earlier run so repeated kiosk runs do not keep old
                // textures alive.
                if (_thumbnailTexture != null)
                    Destroy(_thumbnailTexture);
                _thumbnailTexture = texture;
                _thumbnailImage.texture = texture;

                _thumbnailHolder.SetActive(true);
                _thumbnailLoader.SetActive(false);
            }, 
            OnThumbnailFecthError);
    }

    private void BtnGoToKioskSpace()
    {
        if (_spaceInfo == null)
            return;

        // Hides Go and the popup first, so the join cannot be triggered twice. The accept callback
        // runs before the session start is requested.
        RunWaitUI();
        _onAcceptKioskMode?.Invoke();

        new CustomAnalyticsEvent("AcceptedToJoinSuggestedSpace", new Dictionary<string, object>
        {
            { "Space Name", _spaceInfo?.GetDisplayTitle() }
        });
        
        // The session is named from the user's display name; for example, "Guest" gives "Guest's
        // session".
        string sessionName = _userBackendState.UserDisplayName + "'s session";

        _sessionState.CallbackHandler.StartExistingContentSpaceSession(
            _spaceInfo,
            sessionName);
    }

    private void BtnRunConfirmPopup()
    {
        // Closing does not cancel directly. The popup's cancel button does that.
        _confirmClosePopup.SetActive(true);
    }

    private void UserCancelKioskMode()
    {
        // The cancel callback runs before the analytics event. If cancelled before the fetch
        // finished, the space name sent is null.
        CancelKioskMode();
        
        new CustomAnalyticsEvent("DeclinedToJoinSuggestedSpace", new Dictionary<string, object>
        {
            { "Space Name", _spaceInfo?.GetDisplayTitle() }
        });
    }
    
    private void CancelKioskMode()
    {
        _onCancelKioskMode?.Invoke();
    }

    /// <summary>
    /// A failed file-info fetch is handled as a cancellation.
    /// </summary>
    private void OnSpaceFetchError(BelvoTo.InternalBackend.SynergyHttpError obj)
    {
        CancelKioskMode();
    }
    
    private void OnThumbnailFecthError(BelvoTo.InternalBackend.SynergyHttpError obj)
    {
        // A thumbnail failure still swaps the loader for the holder, which shows whatever texture
        // is set or none.
        _thumbnailHolder.SetActive(true);
        _thumbnailLoader.SetActive(false);
    }
    
    private void ShowUI(bool active)
    {
        _mainUI.SetActive(active);
    }

    /// <summary>
    /// Resets the panel to its waiting state: hides the confirm popup, thumbnail and Go button,
    /// shows the loader and a placeholder name.
    /// </summary>
    private void RunWaitUI()
    {
        _confirmClosePopup.SetActive(false);
        _thumbnailHolder.SetActive(false);
        _BtnGo.gameObject.SetActive(false);
        _thumbnailLoader.SetActive(true);
        
        _txtSpaceName.text = "Please wait...";
    }
    
    private void SetHeader()
    {
        // The header wording depends on the same permission check that decides whether
        // non-training spaces are allowed.
        _txtHeader.text = PermissionManager.AuthorOrHigher()
            ? "Suggested space"
            : "Suggested training";
    }
}
