/*
 * Drives the video-chat UI. It keeps a scroll list of session users, starts a call on the clicked
 * user, serves the wrist-menu start and stop buttons and their state, and turns frame captures
 * into uploaded content spawned in front of a player. Init must run first; after it, OnEnable and
 * OnDisable subscribe and unsubscribe, with _initialized and _subscribed guarding against double
 * handlers. SubscribeToWristMenu pins the video screen to the enabled camera and pushes the
 * current state to the wrist buttons. _lastSessionUser, set when a call starts, is shared by
 * capture handling, tag building and spawn placement, while Update counts frames to refresh or
 * reset the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Photon.Pun;
using Photon.Realtime;
using Synergy.ApplicationUI;
using Pelberia.Common.ContentSystem;
using Pelberia.Common.Network;
using Pelberia.Common.Setup;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.UISystem;
using Pelberia.Common.VideoChat;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.Multiplayer;
using Synergy.Modules.PopupSystem;
using BelvoTo.Synergy.Shared.UI;
using BelvoTo.Synergy.Shared.WristMenu;
using WristMenuFunctions = BelvoTo.Synergy.Shared.WristMenu.WristMenuFunctions;
namespace Pelberia.Common.UI
{
    public partial class VideoChatUIManager : MonoBehaviour
    {
        /// <summary>
        /// Frames between UpdateUserList calls in Update; it is a modulo divisor there, so it must
        /// be non-zero.
        /// </summary>
        [Header("Settings")]
        [SerializeField]
        private int _userListUpdateInterval = 20;

        /// <summary>
        /// Frames between forced resets of the hidden list, and the point where _updateCount goes
        /// back to 0. Example: with 20 and 100, the list updates at frames 20, 40, 60, 80 and 100,
        /// and at 100 the counter restarts.
        /// </summary>
        [SerializeField]
        private int _forceRefreshInterval = 100;

        [Header("References")]
        [SerializeField]
        private GameObject _userListPanel;

        [SerializeField]
        private VideoChatScreenController _videoChatScreenController;

        [SerializeField] private VideoChatCaptureFrameUploader _videoChatCaptureFrameUploader;
        /// <summary>
        /// Distance along the player's horizontal forward at which uploaded captures are spawned.
        /// </summary>
        [SerializeField] private float _viewerSpawnDistance = 1f;
        [SerializeField] private RawImage _videoImage;

        private IMatchMaker _matchMaker;
        private MultiplayerManager _multiplayerManager;
        private MultiplayerStateManager _multiplayerStateManager;
        private UIScrollList _userList;

        private ContentBoardSync _contentBoardSync;
        private Camera _hudCamera;
        /// <summary>
        /// Users behind the rows of _userList; OnVideoChatUserClicked looks them up by name, and
        /// ResetUserList clears both together.
        /// </summary>
        private List<MultiplayerManager.SessionUser> _sessionUsersList = new List<MultiplayerManager.SessionUser>();
        /// <summary>
        /// Remote user of the most recently started call; while it is null, the capture and cancel
        /// buttons do nothing.
        /// </summary>
        private MultiplayerManager.SessionUser? _lastSessionUser;
        /// <summary>
        /// Set by Init; OnEnable subscribes only once this is true.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Makes Subscribe and Unsubscribe no-ops when repeated.
        /// </summary>
        private bool _subscribed = false;

        private SynergySessionState _synergySessionState;
        private PlatformState _platformState;

        private WristMenuFunctions _wristFunctions;
        /// <summary>
        /// Frame counter for Update, set back to 0 at each multiple of _forceRefreshInterval.
        /// </summary>
        private int _updateCount;

        /// <summary>
        /// The states arrive only after the awaits, so the accessors below read them with null
        /// checks and report false until then.
        /// </summary>
        private async void Awake()
        {
            _synergySessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
        }

        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        /// <summary>
        /// Stores the services, subscribes if active (otherwise OnEnable does it later), then hooks
        /// the screen controller and uploader events and hides both. These event hooks have no
        /// guard, so each call adds another set of handlers.
        /// </summary>
        public void Init(CommonSetupScript commonSetup)
        {
            _contentBoardSync = commonSetup.ContentBoardSync;
            _multiplayerManager = commonSetup.MultiplayerManager;
            _multiplayerStateManager = commonSetup.MultiplayerStateManager;
            _matchMaker = commonSetup.MatchMaker;
            _userList = _userListPanel.GetComponentInChildren<UIScrollList>();

            _initialized = true;
            // When inactive, OnEnable subscribes on activation because _initialized is now true.
            if (this.gameObject.activeInHierarchy)
            {
                Subscribe();
            }

            UpdateUserList();

            _videoChatScreenController.OnCaptureFramePressed += VideoScreen_OnCaptureFramePressed;
            _videoChatScreenController.OnCaptureFramePressedIos += VideoScreen_IosSnapshotLinkReceivedEvent;
            _videoChatScreenController.OnCancelCaptureFramePressed +=
                VideoScreen_OnCancelCaptureFramePressed;
            _videoChatScreenController.OnStartCall += VideoScreen_OnStartCall;

            _videoChatScreenController.gameObject.SetActive(false);

            _videoChatCaptureFrameUploader.Initialize(commonSetup.ContentSystemManager);
            _videoChatCaptureFrameUploader.OnFileUploaded += VideoChatCaptureFrameUploader_OnFileUploaded;
            _videoChatCaptureFrameUploader.OnCancel += VideoChatCaptureFrameUploader_OnCancel;
            _videoChatCaptureFrameUploader.Hide();
        }

        private void VideoChatCaptureFrameUploader_OnFileUploaded(BackendFileInfo backendFileInfo)
        {

            // Placement follows the call's remote player when present, otherwise the local player;
            // if neither is found, nothing is spawned.
            NetworkedPlayer networkedPlayer = GetNetworkedPlayerForSpawning();
            if (networkedPlayer == null)
            {
                return;
            }

            IPlayerAvatar avatar = networkedPlayer.GetTrackedPlayer();
            if (avatar == null)
            {
                return;
            }

            Transform trackedPlayerTransform = avatar.GetTransform();
            // Project the forward vector onto the horizontal plane to ignore the pitch
            Vector3 projectedForward = trackedPlayerTransform.forward;
            projectedForward.y = 0; // Remove the vertical component
            projectedForward.Normalize(); // Normalize to ensure it's a unit vector

            Quaternion contentRotation = Quaternion.LookRotation(projectedForward, Vector3.up);  // Create the quaternion using LookRotation
            // Example: a player at (0,1,0) looking forward and down along (0,-0.7,0.7) projects to
            // (0,0,1), so with distance 1 the content sits at (0,1,1) facing +z.
            Vector3 contentPos =
                trackedPlayerTransform.position + (projectedForward * _viewerSpawnDistance); // Adjust position

            ContentViewerSetup contentViewerSetup = ContentViewerSetup.WrapBackendFileInfo(backendFileInfo);
            _contentBoardSync.SpawnContent(contentViewerSetup, contentPos, contentRotation, WorldspacePlacer.HandlePlacementOnSpawnSuccess);
            // After a spawn, the header goes back to TakeCapture so another capture can be taken.
            _videoChatScreenController.SetScreenCaptureLayout(VideoChatHeader.ScreenCaptureLayout.TakeCapture);
        }

        private void VideoChatCaptureFrameUploader_OnCancel()
        {
            _videoChatScreenController.SetScreenCaptureLayout(VideoChatHeader.ScreenCaptureLayout.TakeCapture);
        }


        private NetworkedPlayer GetNetworkedPlayerForSpawning()
        {
            // Scans the scene for networked players on every call.
            NetworkedPlayer[] networkedPlayers = FindObjectsOfType<NetworkedPlayer>();
            if (networkedPlayers == null || networkedPlayers.Length == 0)
            {
                return null;
            }

            NetworkedPlayer lastNetworkedPlayer = null;
            // The remote user of the call is preferred; the local player is the fallback.
            if (_lastSessionUser.HasValue)
            {
                lastNetworkedPlayer = networkedPlayers.FirstOrDefault(x =>
                    x.PhotonPlayer.ActorNumber == _lastSessionUser.Value.ActorNumber);
            }
            if (lastNetworkedPlayer == null)
            {
                lastNetworkedPlayer = networkedPlayers.FirstOrDefault(x =>
                    x.PhotonPlayer.ActorNumber == PhotonNetwork.LocalPlayer.ActorNumber);
            }
            return lastNetworkedPlayer;
        }

        /// <summary>
        /// Does nothing until a call has started; otherwise it disables the capture controls.
        /// </summary>
        private void VideoScreen_OnCaptureFramePressed()
        {
            Debug.LogError("VideoScreen_OnCaptureFramePressed");
            if (_lastSessionUser == null)
            {
                return;
            }
            
            _videoChatScreenController.SetScreenCaptureLayout(VideoChatHeader.ScreenCaptureLayout.Disabled);
        }
        
        private void VideoScreen_OnCancelCaptureFramePressed()
        {
            Debug.LogError("VideoScreen_OnCaptureFramePressed");
            if (_lastSessionUser == null)
            {
                return;
            }
            
            _videoChatScreenController.SetScreenCaptureLayout(VideoChatHeader.ScreenCaptureLayout.TakeCapture);
        }

        /// <summary>
        /// Opens the uploader with a timestamped name, a description built from the room's
        /// "DisplayName" property, and email tags. The capture controls stay disabled until the
        /// uploader reports an upload or a cancel, which restore TakeCapture.
        /// </summary>
        private void VideoScreen_IosSnapshotLinkReceivedEvent(Texture2D texture)
        {
            string fileName = GetVideoChatCaptureName();
            string description = (string)PhotonNetwork.CurrentRoom.CustomProperties["DisplayName"];

            _videoChatCaptureFrameUploader.Show( fileName, "Video chat capture of meeting \"" + description + "\"", texture, GetDefaultTags());
            _videoChatScreenController.SetScreenCaptureLayout(VideoChatHeader.ScreenCaptureLayout.Disabled);
        }

        /// <summary>
        /// Adds the local user's and then the remote user's email name, skipping null or empty
        /// ones, so the list can be empty.
        /// </summary>
        private List<string> GetDefaultTags()
        {
            List<string> tags = new List<string>();
            if (_multiplayerManager.localSessionUser != null)
            {
                string localEmail = _multiplayerManager.localSessionUser.Value.UserEmailName;
                Debug.Log("GetDefaultTags myEmail " + localEmail);
                if (!string.IsNullOrEmpty(localEmail))
                {
                    tags.Add(localEmail);
                }
            }
            else
            {
                Debug.Log("GetDefaultTags localSessionUser NULL");
            }

            if (_lastSessionUser != null)
            {
                string remoteEmail = _lastSessionUser.Value.UserEmailName;
                Debug.Log("GetDefaultTags otherEmail " + remoteEmail);
                if (!string.IsNullOrEmpty(remoteEmail))
                {
                    tags.Add(remoteEmail);
                }
            }
            else
            {
                Debug.Log("GetDefaultTags _lastSessionUser NULL");
            }

            return tags;
        }

        private void VideoScreen_OnStartCall(MultiplayerManager.SessionUser sessionUser)
        {
            _lastSessionUser = sessionUser;
        }

        /// <summary>
        /// Uses local time to the second, so two captures in the same second get the same name.
        /// </summary>
        private static string GetVideoChatCaptureName()
        {
            return "video_chat_capture_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
        }

        /// <summary>
        /// ReadPixels reads from RenderTexture.active, so the target is swapped in and the previous
        /// active texture is restored afterwards; the copy is RGB24 with no mipmaps.
        /// </summary>
        private Texture2D GetTextureFromRenderTexture(RenderTexture renderTexture)
        {
            // Save the current active RenderTexture
            RenderTexture currentActiveRenderTexture = RenderTexture.active;

            // Set the active RenderTexture to the one we want to capture
            RenderTexture.active = renderTexture;

            // Create a new Texture2D with the same dimensions as the RenderTexture
            Texture2D texture2D = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);

            // Read the pixels from the RenderTexture and apply them to the Texture2D
            texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
            // Apply uploads the read pixels to the GPU texture.
            texture2D.Apply();

            // Restore the original active RenderTexture
            RenderTexture.active = currentActiveRenderTexture;

            return texture2D;
        }
        private void OnEnable()
        {
            if (!_initialized)
            {
                return;
            }
            Subscribe();
        }

        /// <summary>
        /// Handlers are added only once per subscribe cycle because of _subscribed.
        /// </summary>
        private void Subscribe()
        {
            if (_subscribed)
            {
                return;
            }
            _userList.ItemClicked += OnVideoChatUserClicked;
            _matchMaker.EventLeftRoom += Reset;
            _multiplayerManager.UserLeftSession += OnUserLeftSession;
            _multiplayerManager.PlayerPropsChanged += OnPlayerPropsChanged;
            _subscribed = true;
        }

        /// <summary>
        /// After wiring, it positions the screen and refreshes the list and enabled state so the
        /// wrist buttons show the current state at once.
        /// </summary>
        internal void SubscribeToWristMenu(WristMenu wristMenu)
        {
            _wristFunctions = wristMenu.GetComponent<WristMenuFunctions>();
            _wristFunctions.OnVideoCallStart += StartVideoCall;
            _wristFunctions.OnVideoCallStop += StopVideoCall;

            // This is an assignment, not +=, so it replaces any earlier requester;
            // UnsubscribeFromWristMenu sets it back to null.
            _wristFunctions.RequestRemoteVideoState = OnRemoteVideoStateRequested;

            _videoChatScreenController.OnCallStateUpdated += OnCallStateUpdated;

            PairVideoScreenToHud();
            _userListPanel.transform.localScale = Vector3.one;
            _videoChatScreenController.transform.localScale = Vector3.one;

            UpdateUserList();
            OnPlayerPropsChanged();
            _wristFunctions.UpdateRemoteVideoButtons();
        }

        private void PairVideoScreenToHud()
        {
            //// PAIR TO HUD PRIOR TO SWITCHING LAYOUT ON HMDLINKSETUP
            Camera[] cameras = FindObjectsOfType<Camera>();
            // The last enabled camera in the array wins; if no camera is enabled, _hudCamera keeps
            // its previous value.
            for (int i = 0; i < cameras.Length; i++)
            {
                if (cameras[i].enabled)
                {
                    _hudCamera = cameras[i];
                }
            }

            _videoChatScreenController.transform.SetParent(_hudCamera.transform);
            // Viewport (0.7, 0.7) is right of and above the centre, 2 units in front of the
            // camera.
            Vector3 screenpos = new Vector3(0.7f, 0.7f, 2f);
            _videoChatScreenController.transform.position = _hudCamera.ViewportToWorldPoint(screenpos);
            _videoChatScreenController.transform.localEulerAngles = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Undoes SubscribeToWristMenu; the _wristFunctions field itself is not cleared.
        /// </summary>
        internal void UnsubscribeFromWristMenu(WristMenu wristMenu)
        {
            if (wristMenu == null)
            {
                return;
            }
            WristMenuFunctions wristFuncs = wristMenu.GetComponent<WristMenuFunctions>();
            if (wristFuncs != null)
            {
                wristFuncs.OnVideoCallStart -= StartVideoCall;
                wristFuncs.OnVideoCallStop -= StopVideoCall;
                wristFuncs.RequestRemoteVideoState = null;
            }
            if (_videoChatScreenController != null)
            {
                _videoChatScreenController.OnCallStateUpdated -= OnCallStateUpdated;
            }
        }

        private void OnDisable()
        {
            Unsubscribe();
        }

        /// <summary>
        /// Ends an active call and empties the list; it is also the handler for leaving the room.
        /// </summary>
        private void Reset()
        {
            if (_videoChatScreenController != null && _videoChatScreenController.isActiveAndEnabled)
            {
                _videoChatScreenController.StopCall(true);
            }
            ResetUserList();
        }

        private void Unsubscribe()
        {
            if (!_subscribed)
            {
                return;
            }
            // Resetting first means disabling also ends any call and empties the list.
            Reset();
            if (_matchMaker != null)
            {
                _matchMaker.EventLeftRoom -= Reset;
            }
            if (_userList != null)
            {
                _userList.ItemClicked -= OnVideoChatUserClicked;
            }
            if (_multiplayerManager != null)
            {
                _multiplayerManager.UserLeftSession -= OnUserLeftSession;
                _multiplayerManager.PlayerPropsChanged -= OnPlayerPropsChanged;
            }
            _subscribed = false;
        }

        private void Update()
        {
            _updateCount++;
            if (_updateCount % _userListUpdateInterval == 0)
            {
                UpdateUserList();
            }

            if (_updateCount % _forceRefreshInterval == 0)
            {
                // The list is cleared only while the video screen is hidden.
                if (this._videoChatScreenController.gameObject.activeSelf == false)
                {
                    ResetUserList();
                }

                _updateCount = 0;
            }
        }

        private void ResetUserList()
        {
            if (_userList != null)
            {
                _userList.RemoveAllItems();
                _sessionUsersList.Clear();
            }
        }

        #region Wrist Menu Functions

        /// <summary>
        /// Answers the wrist menu's RequestRemoteVideoState poll.
        /// </summary>
        private WristMenuFunctions.RemoteVideoState OnRemoteVideoStateRequested()
        {
            WristMenuFunctions.RemoteVideoState videoState = new WristMenuFunctions.RemoteVideoState
            {
                Enabled = IsVideoChatEnabled(),
                CanStart = CanStartVideoChat(),
                CanStop = CanStopVideoChat(),
            };

            return videoState;
        }

        private void OnCallStateUpdated()
        {
            if (_wristFunctions != null)
            {
                _wristFunctions.UpdateRemoteVideoButtons();
            }
        }

        /// <summary>
        /// Turning it off resets the call and list; in both cases the wrist buttons are refreshed.
        /// </summary>
        private void SetVideoChatLayoutEnabled(bool enabled)
        {
            if (!enabled)
            {
                Reset();
            }

            if (_wristFunctions != null)
            {
                _wristFunctions.UpdateRemoteVideoButtons();
            }
        }

        private void StartVideoCall(WristButton button)
        {
            _videoChatScreenController.SetUsersListActive();
            _wristFunctions.UpdateRemoteVideoButtons();
        }

        private void StopVideoCall(WristButton obj)
        {
            _videoChatScreenController.StopCall(true);
            _wristFunctions.UpdateRemoteVideoButtons();
        }

        private void OnVideoChatUserClicked(string userName)
        {
            //Get userID and username from player's table
            int sessionUserIndex = _sessionUsersList.FindIndex(u => u.UserName == userName);
            if (sessionUserIndex < 0)
            {
                Debug.LogError("VideoChatUIManager: There was an error getting the ID of selected user");
                return;
            }

            MultiplayerManager.SessionUser sessionUser = _sessionUsersList[sessionUserIndex];
            _videoChatScreenController.StartCall(sessionUser);
        }

        //When player properties change, update the VideoChatEnabled flag.
        void OnPlayerPropsChanged()
        {
            UpdateVideoChatEnabledState();
        }

        void OnUserLeftSession(string userId, string userName)
        {
            _videoChatScreenController.ShowRemoteVideoUserDisconnectedPopup(userId);
            UpdateVideoChatEnabledState();
        }

        void UpdateVideoChatEnabledState()
        {
            SetVideoChatLayoutEnabled(IsVideoChatEnabled());
        }

        #endregion

        #region Accessors

        /// <summary>
        /// True only in the Space substate, in a PRIVATE space, with at least one other active user
        /// on DESKTOP. Example: the local user plus one desktop user in a private space gives true,
        /// and alone gives false.
        /// </summary>
        private bool IsVideoChatEnabled()
        {
            bool videoChatRequirementsMet = false;
            IReadOnlyList<MultiplayerManager.SessionUser> list = _multiplayerManager.GetActiveSessionUsers();
            foreach (MultiplayerManager.SessionUser sessionUser in list)
            {
                if (sessionUser.ActorNumber != PhotonNetwork.LocalPlayer.ActorNumber)
                {
                    videoChatRequirementsMet = videoChatRequirementsMet ||
                                                (sessionUser.Platform == PlatformState.Type.DESKTOP);
                }
            }

            return _platformState?.PlatformSubState != null
                   && _platformState.PlatformSubState.Value == PlatformState.SubState.Space
                   && _synergySessionState?.CurrentSpaceType != null
                   && _synergySessionState.CurrentSpaceType.Value ==
                   SynergySessionState.SpaceType.PRIVATE
                   && videoChatRequirementsMet;
        }

        /// <summary>
        /// Starting is allowed only in a space, with the screen hidden and no remote call running.
        /// </summary>
        private bool CanStartVideoChat()
        {
            bool inSpace = _platformState?.PlatformSubState != null
                           && _platformState.PlatformSubState.Value ==
                           PlatformState.SubState.Space;
            bool isViewerUp = _videoChatScreenController != null &&
                              _videoChatScreenController.isActiveAndEnabled;
            bool isInRemoteCall = _videoChatScreenController.IsInRemoteCall();
            return inSpace && !isViewerUp && !isInRemoteCall;
        }
        
        /// <summary>
        /// Stopping is allowed when the screen is showing or a remote call is running.
        /// </summary>
        private bool CanStopVideoChat()
        {
            bool isViewerUp = _videoChatScreenController != null &&
                              _videoChatScreenController.isActiveAndEnabled;
            bool isInRemoteCall = _videoChatScreenController.IsInRemoteCall();
            return isViewerUp || isInRemoteCall;
        }

        #endregion
    }
}
