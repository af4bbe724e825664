/*
 * Starts a networked session for a new or an existing content space. A Setup method resets the
 * menu, fills in the space name, the default session name, the user and the thumbnail, and then
 * reads the space files in the background. If no build of its environment exists for this
 * platform, it shows a notice. OnSessionStartClick hashes a non-empty password and waits up to two
 * seconds while the user is still joining or leaving a room. It then calls the session callback
 * handler, sends analytics events and closes. A cancellation token source lives while the menu is
 * open: CancelUiCts cancels, disposes and clears it on close, disable and destroy, and it is
 * recreated on Setup and on enable. A pending connect wait therefore ends when the menu goes away.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pelberia.Common;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Utilities;
using TorvoLia.UnityUtil;

public class StartNewSessionMenu : MonoBehaviour
{

    [SerializeField] private Image _thumbnailHolder;
    [SerializeField] private GameObject _placeholderThumbnailHolder;
    [SerializeField] private Button _invisibleCloseBtn;
    [SerializeField] private Button _cancelButton;
    [SerializeField] private Button _startNewSessionBtn;
    [SerializeField] private TMP_Text _spaceNameTextField;
    [SerializeField] private TMP_Text _usernameText;
    [SerializeField] private TMP_InputField _sessionNameInputField;
    [SerializeField] private TMP_InputField _passwordInputField;
    [SerializeField] private GameObject _passwordOffUI;
    [SerializeField] private GameObject _passwordOnUI;
    [SerializeField] private GameObject _noAddressablePanel;
    [SerializeField] private TextMeshProUGUI _noAddressableText;
    [SerializeField] private GameObject _pleaseWaitUi;

    /// <summary>
    /// Only the entry that matches _isNewSpace is read. The other may hold a space shown earlier.
    /// </summary>
    private NewSpaceDataEntry _newSpaceData;
    private ExistingSpaceDataEntry _existingSpaceData;
    private SynergyUserState _userState;
    private SynergySessionState _sessionState;
    private PlatformState _platformState;
    private bool _isNewSpace;
    /// <summary>
    /// Restored into the session name field when the user leaves it empty.
    /// </summary>
    private string _spaceDefaultName = "";

    /// <summary>
    /// Null after CancelUiCts until CreateOrResetCts or OnEnable creates a new one.
    /// </summary>
    private CancellationTokenSource waitForConnectTokenSource;
    private Task _waitTask;

    /// <summary>
    /// Blocks a second start while the first is still awaiting.
    /// </summary>
    private bool _startInProgress;
    
    private async void Awake()
    {
        // Listeners are added before the first await, so the buttons work even while the states
        // are still loading. Start and the direct run call GetStates again before using them.
        _cancelButton.onClick.AddListener(CloseUI);
        _startNewSessionBtn.onClick.AddListener(OnSessionStartClick);
        _invisibleCloseBtn.onClick.AddListener(CloseUI);
        _sessionNameInputField.onEndEdit.AddListener(OnSessionNameFieldDeselect);
        CreateOrResetCts();
        await GetStates();
    }

    private void OnEnable()
    {
        // After CancelUiCts the field is null, so reopening the menu always gets a new source.
        if (waitForConnectTokenSource == null || waitForConnectTokenSource.IsCancellationRequested)
        {
            CreateOrResetCts();
        }
    }

    private void OnDisable()
    {
        CancelUiCts();
        // Clearing the flag here lets a reopened menu start again. A start still waiting for the
        // connection sees the cancelled token and ends in the catch block.
        _startInProgress = false;
    }
    
    private void OnDestroy()
    {
        CancelUiCts();
    }
    
    private void CreateOrResetCts()
    {
        // Cancelling the old source first stops any wait that still holds its token.
        CancelUiCts(); 
        waitForConnectTokenSource = new CancellationTokenSource();
    }
    
    private void CancelUiCts()
    {
        // Cancel first so awaiters get a clean "cancel" signal
        try
        {
            // Cancel runs only once. Any exception it raises is ignored, so disposal, clearing and
            // hiding the wait overlay still happen in finally.
            if (waitForConnectTokenSource is { IsCancellationRequested: false })
            {
                waitForConnectTokenSource.Cancel();
            }
        }
        catch
        {
            // ignored
        }
        finally
        {
            waitForConnectTokenSource?.Dispose();
            waitForConnectTokenSource = null;
            // The wait overlay is hidden whenever the source is cleared, including through
            // RefreshUI on each Setup.
            _pleaseWaitUi.SetActive(false);
        }
    }
    
    private async Task GetStates()
    {
        // Each state is fetched only the first time, so repeated calls return without waiting.
        if (_sessionState == null)
        {
            _sessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
        }
        if (_platformState == null)
        {
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
        }
        if (_userState == null)
        {
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
        }
    }

    private void Update()
    {
        // Checked every frame, so exactly one of the two password indicators shows and it follows
        // the field text.
        _passwordOffUI.SetActive(string.IsNullOrEmpty(_passwordInputField.text));
        _passwordOnUI.SetActive(!string.IsNullOrEmpty(_passwordInputField.text));
    }

    public void SetupNewSpace(NewSpaceDataEntry spaceData, string spaceDefaultName, string username, Sprite thumbnail)
    {
        // RefreshUI runs first. _isNewSpace and the data entry must be set before PopulateValues,
        // because the availability check reads both.
        RefreshUI();
        _isNewSpace = true;
        _newSpaceData = spaceData;
        PopulateValues(spaceData.FileInfo.GetDisplayTitle(), spaceDefaultName, username, thumbnail);
    }
    
    public void SetupExistingSpace(ExistingSpaceDataEntry spaceData, string spaceDefaultName, string username, Sprite thumbnail)
    {
        RefreshUI();
        _isNewSpace = false;
        _existingSpaceData = spaceData;
        PopulateValues(spaceData.FileInfo.GetDisplayTitle(), spaceDefaultName, username, thumbnail);
    }
    
    /// <summary>
    /// Starts an existing space without the menu, using an empty session name and password and a
    /// separate analytics action.
    /// </summary>
    public async Task RunExistingSpaceDirectly(ExistingSpaceDataEntry spaceData)
    {
        await GetStates();
        _sessionState.CallbackHandler.StartExistingContentSpaceSession(spaceData.FileInfo, "", "", 25);
        new CustomAnalyticsEvent("SessionBrowser", new Dictionary<string, object>() { { "Action", "OpenSavedSpaceOffline" } });
    }

    private void PopulateValues(string spaceName, string spaceDefaultName, string username, Sprite thumbnail)
    {
        CheckPlatformAvailability();

        _spaceNameTextField.text = spaceName;
        _spaceDefaultName = spaceDefaultName;
        _sessionNameInputField.text = spaceDefaultName;
        _usernameText.text = username;

        // A null thumbnail shows the placeholder. The holder keeps whatever sprite it had before.
        if (thumbnail != null)
        {
            _placeholderThumbnailHolder.SetActive(false);
            _thumbnailHolder.sprite = thumbnail;
        }
        else
        {
            _placeholderThumbnailHolder.SetActive(true);
        }
    }

    private async void OnSessionStartClick()
    {
        if (_startInProgress)
        {
            return;
        }

        _startInProgress = true;

        try
        {
            _pleaseWaitUi.SetActive(true);
            await GetStates();
 
            // An empty field gives an empty password. Otherwise only the hash is passed to the
            // handler.
            string password = "";
            if (!string.IsNullOrEmpty(_passwordInputField.text))
            {
                password = HashGenerator.HashPassword(_passwordInputField.text);
            }

            // For example, if the state is still JoiningOrCreatingServerRoom after two seconds,
            // the wait throws. The catch then logs and hides the overlay without starting a
            // session.
            if (_userState.ConnectionState.Value is SynergyUserState.NetworkState.LeavingServerRoomJoining or SynergyUserState.NetworkState.JoiningOrCreatingServerRoom)
            {
                _waitTask = WaitForConnectedAsync(waitForConnectTokenSource.Token, timeoutSeconds: 2f);
                await _waitTask;
            }

            // Throws if the menu was closed or reset during the wait, so no session starts for a
            // menu that is gone.
            waitForConnectTokenSource.Token.ThrowIfCancellationRequested();
            
            if (_isNewSpace)
            {
                _sessionState.CallbackHandler.StartNewContentSpaceSession(_newSpaceData.FileInfo, _sessionNameInputField.text, password, 25);
                new CustomAnalyticsEvent("SessionBrowser", new Dictionary<string, object>() { { "Action", "CreateSpace" } });
                new CustomAnalyticsEvent("ContentSpaceCreated", new Dictionary<string, object>());
            }
            else
            {
                _sessionState.CallbackHandler.StartExistingContentSpaceSession(_existingSpaceData.FileInfo, _sessionNameInputField.text, password, 25);
                new CustomAnalyticsEvent("SessionBrowser", new Dictionary<string, object>() { { "Action", "OpenSavedSpace" } });
                new CustomAnalyticsEvent("ContentSpaceCreated", new Dictionary<string, object>());
            }

            // Closing cancels the token source and deactivates the object, which also runs
            // OnDisable.
            CloseUI();
        }
        catch 
        {
            Debug.LogError("[StartNewSessionMenu] Failed to start session");
            _pleaseWaitUi.SetActive(false);
        }
        finally
        {
            // The flag is cleared in finally, so the start button can be used again after a
            // success or a failure.
            _waitTask = null;
            _startInProgress = false;
        }
    }
    private async Task WaitForConnectedAsync(CancellationToken token, float timeoutSeconds)
    {
        // Returns at once when the user is not in one of the joining states.
        if (!IsTryingToJoin(_userState.ConnectionState.Value))
        {
            return;
        }

        // A timeout of zero or less adds no timer, so only the caller's token can end the wait.
        using var timeoutCts = timeoutSeconds > 0f
            ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds))
            : null;

        using var linked = timeoutCts != null
            ? CancellationTokenSource.CreateLinkedTokenSource(token, timeoutCts.Token)
            : CancellationTokenSource.CreateLinkedTokenSource(token);

        var ct = linked.Token;

        // The state is polled every 50 ms, so a two-second timeout allows about 40 polls.
        while (IsTryingToJoin(_userState.ConnectionState.Value))
        {
            ct.ThrowIfCancellationRequested();
            Debug.Log("[CONNECT] WAIT...");
            // The delay uses the linked token, so it throws as soon as either the timer or the
            // caller cancels.
            await Task.Delay(50, ct);
        }

        // Reached only when the loop ends because the state left the joining states. A
        // TimeoutException is raised if the timer had also run out by then and the caller had not
        // cancelled.
        if (timeoutCts is { IsCancellationRequested: true } && !token.IsCancellationRequested)
        {
            throw new TimeoutException(
                $"Still trying to connect after {timeoutSeconds:0.#}s (state={_userState.ConnectionState.Value}).");
        }
    }

    private static bool IsTryingToJoin(SynergyUserState.NetworkState state)
    {
        // The same two states as the inline test in OnSessionStartClick.
        return state is SynergyUserState.NetworkState.LeavingServerRoomJoining or SynergyUserState.NetworkState.JoiningOrCreatingServerRoom;
    }

    private void OnSessionNameFieldDeselect(string input)
    {
        // An empty edit is replaced by the space's default name, so the session never starts
        // without a name.
        if (string.IsNullOrEmpty(input))
        {
            _sessionNameInputField.text = _spaceDefaultName;
        }
    }

    private void RefreshUI()
    {
        // Hides the notice and re-enables the start button until a new availability check says
        // otherwise.
        HandleNoAddressable(false);
        _passwordOffUI.SetActive(true);
        _passwordOnUI.SetActive(false);
        _passwordInputField.text = "";
        CreateOrResetCts();
    }

    private void CloseUI()
    {
        CancelUiCts();
        gameObject.SetActive(false);
    }
    
    private void CheckPlatformAvailability()
    {
        // The file read is asynchronous. Each callback compares the space it was started for with
        // the current one, so a late reply for an earlier space does not change the panel. Read
        // errors are ignored and leave the panel hidden.
        if (_isNewSpace)
        {
            NewSpaceDataEntry requestedSpace = _newSpaceData;
            ContentSpaceManager.Instance.StorageManager.ReadFileAsAsciiString(_newSpaceData.FileInfo,
                OperationPriority.High,
                newSpace =>
                {
                    if (!_isNewSpace || _newSpaceData != requestedSpace)
                    {
                        return;
                    }
                    FilePlatformWrapper platformHelper = JsonConvert.DeserializeObject<FilePlatformWrapper>(newSpace);
                    string versionedPlatformId = platformHelper.GetVersionedPlatformID();
                    // An empty or missing versioned platform ID means no build exists for this
                    // platform, so the notice is shown.
                    HandleNoAddressable(string.IsNullOrEmpty(versionedPlatformId));
                },
                error =>
                {
                });
        }
        else
        {
            ExistingSpaceDataEntry requestedSpace = _existingSpaceData;
            ContentSpaceManager.Instance.StorageManager.ReadFileAsAsciiString(_existingSpaceData.FileInfo, OperationPriority.High, loadedSpace =>
            {
                var contentSpaceSetup = ContentSpaceSetup.DecodeFromJson(loadedSpace);
                // AR spaces are not checked. Other existing spaces need a second read of their
                // environment file, and the staleness test happens only in that inner callback.
                if (!contentSpaceSetup.IsARSpace())
                {
                    BackendFileInfo environmentInfo = contentSpaceSetup.GetEnvironmentInfo();
                    if (environmentInfo != null)
                    {
                        ContentSpaceManager.Instance.StorageManager.ReadFileAsAsciiString(environmentInfo, OperationPriority.High, environment =>
                        {
                            if (_isNewSpace || _existingSpaceData != requestedSpace)
                            {
                                return;
                            }
                            FilePlatformWrapper platformHelper = JsonConvert.DeserializeObject<FilePlatformWrapper>(environment);
                            string versionedPlatformId = platformHelper.GetVersionedPlatformID();
                            HandleNoAddressable(string.IsNullOrEmpty(versionedPlatformId));
                        },
                        error =>
                        {
                        });
                    }
                }
            }, error =>
            {
            });
        }
    }

    private void HandleNoAddressable(bool show)
    {
        if (show)
        {
            _noAddressablePanel.SetActive(true);
            string platform = _platformState.UserFormattedPlatformName();
            string message = $"This environment isn’t available for {platform}.";
            // For a new space the start button is disabled. An existing space can still be
            // started, and the text warns that it will load empty apart from its content.
            string create = _isNewSpace ? $"You can not make a new space with this environment on {platform}." : "You can load it, but it will appear empty except for content.";
            string contactInfo = $"Contact your system administrator to build a version for {platform}.";
            _noAddressableText.text = $"{message}\n\n{create}\n\n{contactInfo}";
            _startNewSessionBtn.interactable = !_isNewSpace;
        }
        else
        {
            _noAddressablePanel.SetActive(false);
            _startNewSessionBtn.interactable = true;
        }
    }
}
