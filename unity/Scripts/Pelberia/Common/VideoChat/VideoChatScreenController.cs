/*
 * Runs the video call window on top of a remote video manager. StartCall asks the manager to
 * connect to a user's actor, and only if the manager agrees does it switch the window from the
 * user list to the call view. Packages from that same actor then either show the remote texture or
 * end the call. The current partner is kept in _sessionUser and changed only through
 * SetSessionUser, so listeners hear each change. StopCall clears the image and the partner and
 * hides the whole window, but it tells the other side only when notifyRemote is set, so ends
 * started by the remote side pass false.
 */
using System;
using System.Collections.Generic;
using Modules.RemoteVideoSystem;
using Pelberia.Common.Multiplayer;
using Synergy.Modules.PopupSystem;
using BelvoTo.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Pelberia.Common.VideoChat
{
    /// <summary>
    /// The video call window: the list of users to call, the call with one of them (the remote
    /// video and its header), and the frame capture of a call.
    /// </summary>
    public class VideoChatScreenController : MonoBehaviour
    {
        [SerializeField] private VideoChatHeader _header;
        [SerializeField] private GameObject _usersList;
        [SerializeField] private GameObject _callView;
        [SerializeField] private RawImage _remoteVideoImage;
        [SerializeField] private RemoteVideoManager _remoteVideoManager;

        /// <summary>
        /// Null when no call is set up; it is matched by actor number against package senders and
        /// by user id when a user leaves.
        /// </summary>
        private MultiplayerManager.SessionUser? _sessionUser;

        public event Action OnCaptureFramePressed;
        public event Action<Texture2D> OnCaptureFramePressedIos;
        public event Action OnCancelCaptureFramePressed;
        public event Action<MultiplayerManager.SessionUser> OnStartCall;
        /// <summary>A call started, was answered or ended.</summary>
        public event Action OnCallStateUpdated;
        public event Action<MultiplayerManager.SessionUser?> OnSessionUserChanged;

        private void Awake()
        {
            if (_header != null)
            {
                // Closing from the header is a local choice, so the other side is told; the
                // capture buttons below are only passed on as events.
                _header.OnCloseButtonPressed += () => StopCall(true);
                _header.OnCaptureFrameButtonPressed += () => OnCaptureFramePressed?.Invoke();
                _header.OnCancelCaptureFrameButtonPressed += () => OnCancelCaptureFramePressed?.Invoke();
            }
            if (_remoteVideoManager != null)
            {
                _remoteVideoManager.PackageReceived += OnPackageReceived;
            }
        }

        /// <summary>Calling, or in a call.</summary>
        public bool IsInRemoteCall()
        {
            // An actor number below zero means no actor, so either a connected or a pending actor
            // counts. Without a manager this is always false.
            return _remoteVideoManager != null && (_remoteVideoManager.ConnectedActor >= 0 || _remoteVideoManager.PendingActor >= 0);
        }

        /// <summary>Opens the window on the list of users to call.</summary>
        public void SetUsersListActive()
        {
            gameObject.SetActive(true);
            if (_usersList != null) _usersList.SetActive(true);
            if (_callView != null) _callView.SetActive(false);
            _header?.SetTitle("Video call");
        }

        public void StartCall(MultiplayerManager.SessionUser sessionUser)
        {
            // A refused connect request leaves the window and the partner as they were. Without a
            // manager the call view opens anyway.
            if (_remoteVideoManager != null && !_remoteVideoManager.RequestConnect(sessionUser.ActorNumber))
            {
                return;
            }
            gameObject.SetActive(true);
            if (_usersList != null) _usersList.SetActive(false);
            if (_callView != null) _callView.SetActive(true);
            // The title becomes "Call with …" once OnPackageReceived gets an accepting response.
            _header?.SetTitle("Calling " + sessionUser.UserName);
            SetSessionUser(sessionUser);
            OnStartCall?.Invoke(sessionUser);
            OnCallStateUpdated?.Invoke();
        }

        /// <summary>Ends the call (telling the other user when asked to) and closes the window.</summary>
        public void StopCall(bool notifyRemote)
        {
            if (notifyRemote)
            {
                _remoteVideoManager?.Disconnect();
            }
            if (_remoteVideoImage != null)
            {
                _remoteVideoImage.texture = null;
            }
            // The partner is cleared before the window hides, so later packages from that sender
            // no longer match.
            SetSessionUser(null);
            gameObject.SetActive(false);
            OnCallStateUpdated?.Invoke();
        }

        public void SetScreenCaptureLayout(VideoChatHeader.ScreenCaptureLayout layout)
        {
            _header?.SetScreenCaptureLayout(layout);
        }

        /// <summary>The user of the call left the session: the call ends and the user is told.</summary>
        public void ShowRemoteVideoUserDisconnectedPopup(string userId)
        {
            // Only the departure of the current partner ends the call; other users leaving change
            // nothing.
            if (_sessionUser == null || _sessionUser.Value.UserId != userId)
            {
                return;
            }
            // The name is read first because StopCall clears the partner.
            var name = _sessionUser.Value.UserName;
            // No notice is sent, since the partner has already left the session.
            StopCall(false);
            MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
            {
                Header = "Call ended",
                Message = name + " left the session.",
                MessageType = PopupManager.MessageType.Info,
                Buttons = new List<PopupButton> { new PopupButton("Ok") },
            });
        }

        private void SetSessionUser(MultiplayerManager.SessionUser? sessionUser)
        {
            _sessionUser = sessionUser;
            OnSessionUserChanged?.Invoke(sessionUser);
        }

        private void OnPackageReceived(RemoteVideoPackageType type, int sender, int content)
        {
            // Any response from the partner other than Decline counts as an accept. For example,
            // while calling actor 3, a Response from actor 3 that is not Decline shows the remote
            // texture, while a Decline ends the call.
            if (type == RemoteVideoPackageType.Response && _sessionUser?.ActorNumber == sender)
            {
                if ((RemoteVideoResponse)content == RemoteVideoResponse.Decline)
                {
                    StopCall(false);
                    return;
                }
                _header?.SetTitle("Call with " + _sessionUser.Value.UserName);
                if (_remoteVideoImage != null)
                {
                    _remoteVideoImage.texture = _remoteVideoManager.RemoteTexture;
                }
            }
            else if (type == RemoteVideoPackageType.Request && (RemoteVideoRequest)content == RemoteVideoRequest.Disconnect && _sessionUser?.ActorNumber == sender)
            {
                // A Disconnect request from the partner ends the call without sending a disconnect
                // back.
                StopCall(false);
                return;
            }
            // Reached for every package that does not end the call, including packages from other
            // actors, so listeners read the call state again.
            OnCallStateUpdated?.Invoke();
        }
    }
}
