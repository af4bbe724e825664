using System;
using System.Collections.Generic;
using BelvoTo.InternalBackend;
using BelvoTo.ContentSystem;
using BelvoTo.Multiplayer;
using BelvoTo.Utilities;
using Common.CVI;
using Pelberia.Common.Multiplayer;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.UiKeyboard
{
    /// <summary>
    /// A window of the open space that saves it and leaves it: saving the space as it is now,
    /// leaving (asking first whether to save when the user authored the space), or leaving at once.
    /// </summary>
    public class SaveAndOrCloseWindow : MonoBehaviour
    {
        protected IMatchMaker _matchMaker;
        protected ContentSpaceManager _contentSpaceManager;
        protected MultiplayerStateManager _multiplayerStateManager;

        public virtual void Init(IMatchMaker matchMaker, ContentSpaceManager contentSpaceManager, MultiplayerStateManager multiplayerStateManager)
        {
            _matchMaker = matchMaker;
            _contentSpaceManager = contentSpaceManager;
            _multiplayerStateManager = multiplayerStateManager;
        }

        /// <summary>Saves the open space to its file; the user is told how it went.</summary>
        public void SaveSpaceFlow()
        {
            if (_contentSpaceManager?.ActiveContentSpace == null)
                return;
            _contentSpaceManager.SaveContentSpace(onFinished: file => Tell("Space saved", $"{file.GetDisplayTitle()} is saved."),
                onFailedSaving: error => Tell("Could not save the space", error.ToString()));
        }

        /// <summary>
        /// Saves the open space, then runs onSaved (a failure goes to onFailed, or is told to the user); the space's
        /// viewers (includeCvis) are always saved with it here.
        /// </summary>
        public void SaveSpaceFlow(Action onSaved, Action<SynergyHttpError> onFailed, bool includeCvis, Texture2D customThumbnail)
        {
            SaveSpace(onSaved, onFailed, false, customThumbnail);
        }

        /// <summary>
        /// Saves the open space (with the thumbnail given, else one taken now), then closes the
        /// window if asked and runs onSaved; a failure goes to onFailed, or is told to the user.
        /// </summary>
        public void SaveSpace(Action onSaved, Action<SynergyHttpError> onFailed, bool closeWindow, Texture2D customThumbnail)
        {
            if (_contentSpaceManager?.ActiveContentSpace == null)
                return;
            _contentSpaceManager.SaveContentSpace(customThumbnail, onFinished: _ =>
                {
                    if (closeWindow)
                        gameObject.SetActive(false);
                    onSaved?.Invoke();
                },
                onFailedSaving: error =>
                {
                    if (onFailed != null)
                        onFailed(error);
                    else
                        Tell("Could not save the space", error.ToString());
                });
        }

        /// <summary>Leaves the space; its author is asked first whether to save it.</summary>
        public void ExitSpaceFlow()
        {
            var session = SynergyStateManager.GetSingleton<SynergySessionState>(false);
            if (session == null || !session.AuthorInSession.Value || _contentSpaceManager?.ActiveContentSpace == null)
            {
                CloseAndExitImmediately();
                return;
            }
            MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
            {
                Header = "Leave the space",
                Message = "Save the space before leaving?",
                MessageType = PopupManager.MessageType.Question,
                Buttons = new List<PopupButton>
                {
                    new PopupButton("Cancel"),
                    new PopupButton("Leave", CloseAndExitImmediately),
                    new PopupButton("Save and leave", () => _contentSpaceManager.SaveContentSpace(
                        onFinished: _ => CloseAndExitImmediately(),
                        onFailedSaving: error => Tell("Could not save the space", error.ToString())), StylableButton.ColorTheme.PrimaryBlue),
                },
            });
        }

        /// <summary>Closes the window and leaves the space without asking.</summary>
        public void CloseAndExitImmediately()
        {
            gameObject.SetActive(false);
            SynergyStateManager.GetSingleton<SynergySessionState>(false)?.CallbackHandler?.LeaveCurrentSpace();
        }

        private static void Tell(string header, string message)
        {
            MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
            {
                Header = header,
                Message = message,
                MessageType = PopupManager.MessageType.Info,
                Buttons = new List<PopupButton> { new PopupButton("Ok") },
            });
        }
    }
}
