/*
 * Turns clicks on a PortalViewer on the same object into a group jump to another space, gated by a
 * JumpButtonCondition, the procedure mode and the training state. Awake gathers the state holders
 * and wires the viewer's setup and click events and the multiplayer jump-failure event; OnDestroy
 * unwires them. Setup passes the portal's file info and the author-in-session state to the
 * condition. A click records the destination and shows either a refusal or a confirmation popup,
 * and the confirmed jump, made directly or through the save flow, goes to the recorded
 * destination.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using Pelberia.Common.WorldSpaceUI;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using BelvoTo.Synergy.Shared.UI;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.InternalBackend;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.Utilities;

public class PortalJumpTrigger : MonoBehaviour
{
    [SerializeField]
    private JumpButtonCondition _jumpButtonCondition;
    private BackendFileInfo _backendFileInfo;
    private InWorldSettingsUI _settingsUI;
    /// <summary>
    /// Last destination clicked, set even when the jump is refused; both the failure popup and
    /// DoneWithSaveMenu read it.
    /// </summary>
    private BackendFileInfo _roomDestination;
    private SynergyMultiplayerManager _synergyMultiplayer;
    private SynergySessionState _sessionState;
    private LmsStateHolder _lmsState;
    private ProcedureManagerState _procedureState;
    /// <summary>
    /// Fade popup for refused clicks; a new one is made only while this is null, so repeated clicks
    /// do not stack them.
    /// </summary>
    private SynergyPopup _jumpNotAllowedPopup;
    /// <summary>
    /// The one request popup this trigger keeps; each new request popup closes the stored one
    /// first.
    /// </summary>
    private SynergyPopup _jumpPopup;

    private async void Awake()
    {
        _synergyMultiplayer = MonoSingleton<SynergyMultiplayerManager>.Instance;
        // The session state is awaited before subscribing, because the subscription needs its
        // AuthorInSession value; UpdateJumpState then reruns whenever that value changes.
        _sessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
        SynergyStateManager.Subscribe<PortalJumpTrigger>(this, UpdateJumpState, _sessionState.AuthorInSession);
        _lmsState = await SynergyStateManager.GetSingletonAsync<LmsStateHolder>(this);
        _procedureState = SynergyStateManager.GetSingleton<ProcedureManagerState>();
        // The portal events are wired only after both awaits finish, so a setup or click raised
        // earlier is not seen here.
        GetComponent<PortalViewer>().OnPortalSetupEvent += OnPortalSetup;
        GetComponent<PortalViewer>().OnPortalClickedEvent += PortalViewer_Clicked;
        _synergyMultiplayer.OnJumpFailed += JumpFailed;
    }

    private void OnDestroy()
    {
        GetComponent<PortalViewer>().OnPortalSetupEvent -= OnPortalSetup;
        GetComponent<PortalViewer>().OnPortalClickedEvent -= PortalViewer_Clicked;
        _synergyMultiplayer.OnJumpFailed -= JumpFailed;
        // Drops the state-manager subscriptions registered with this component as owner, such as
        // the AuthorInSession one from Awake.
        SynergyStateManager.ClearAllSubscriptions(this);
    }

    /// <summary>
    /// The popup shows only when the failed room is the last clicked destination; a
    /// failure for any other destination shows nothing here.
    /// </summary>
    private void JumpFailed(BackendFileInfo roomID)
    {
        if (roomID == _roomDestination)
        {
            RequestPopupSettings settings = new RequestPopupSettings
            {
                Header = "Something went wrong",
                Message = "The target space might have been deleted." + Environment.NewLine + "If not, trying again might solve your issue.",
                MessageType = PopupManager.MessageType.Error,
                ParentTransform = null,
                Buttons = new List<PopupButton>
                {
                    new PopupButton("Ok", null)
                }
            };
            if (_jumpPopup != null)
            {
                _jumpPopup.ClosePopup();
            }
            _jumpPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(settings);
        }
    }

    private void OnPortalSetup(BackendFileInfo backendFileInfo)
    {
        // Stored so UpdateJumpState can pass it again when the author-in-session state changes
        // later.
        _backendFileInfo = backendFileInfo;
        UpdateJumpState();
    }

    private void UpdateJumpState()
    {
        _jumpButtonCondition.SetState(_backendFileInfo, _sessionState.AuthorInSession);
    }

    private void PortalViewer_Clicked(BackendFileInfo destination, string roomName)
    {
        if (destination == null)
        {
            Debug.LogError("No destination given");
        }
        else
        {
            _roomDestination = destination;
            // Three gates apply in order. A refusal from the condition gives a warning with its
            // reason, the procedure builder's Edit mode gives an info notice, and only otherwise
            // is the confirmation shown.
            if (!_jumpButtonCondition.IsJumpingAllowed(destination))
            {
                if (_jumpNotAllowedPopup == null)
                {
                    _jumpNotAllowedPopup = MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings
                    {
                        Message = _jumpButtonCondition.GetJumpNotAllowed(destination),
                        MessageType = PopupManager.MessageType.Warning
                    });
                }
            }
            else if (_procedureState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit)
            {
                if (_jumpNotAllowedPopup == null)
                {
                    _jumpNotAllowedPopup = MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings
                    {
                        Message = "Portals are disabled while using the procedure builder.",
                        MessageType = PopupManager.MessageType.Info
                    });
                }
            }
            else
            {
                Debug.Log($"PortalViewer_Clicked: {destination.id}, name: {roomName}");
                new CustomAnalyticsEvent("PortalViewerClicked", new Dictionary<string, object>
                {
                    {
                        "Destination",
                        new Dictionary<string, string>
                        {
                            { "Id", destination.id },
                            { "Filename", destination.fileName },
                            { "DisplayName", destination.GetDisplayTitle() }
                        }
                    }
                });
                // Strips the extension for display, so "Lobby.space" becomes "Lobby", before the
                // name is passed on with a 30-character limit.
                roomName = roomName.Replace(".space", "");
                bool authorOrHigher = PermissionManager.AuthorOrHigher();
                // Any status other than FreeMode counts as training in progress. That swaps the
                // question for a warning about incomplete steps and hides Save first.
                bool trainingDataAvailable = _lmsState.TrainingStatus.Value != LmsStateHolder.TrainingStatusEnum.FreeMode;
                string title = "Group travel";
                string description = (trainingDataAvailable ? "Incomplete steps - Are your sure you wish to travel to another space?" : ("Move everybody to " + TextUtil.StringWithMaxCharacters(roomName, 30) + "?"));
                List<PopupButton> buttons = new List<PopupButton>();
                buttons.Add(new PopupButton("Cancel", null));
                // Travel now jumps at once through DoneWithSaveMenu, with no save.
                buttons.Add(new PopupButton("Travel now", DoneWithSaveMenu));
                if (authorOrHigher && !trainingDataAvailable)
                {
                    buttons.Add(new PopupButton("Save first", delegate
                    {
                        // Checked again when Save first is pressed, so a jump permission that
                        // changed while the popup was open still blocks the jump.
                        if (!_jumpButtonCondition.IsJumpingAllowed(destination))
                        {
                            List<PopupButton> list = new List<PopupButton>
                            {
                            new PopupButton("Ok", null)
                            };
                            if (_jumpPopup != null)
                            {
                                _jumpPopup.ClosePopup();
                            }
                            _jumpPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
                            {
                                Header = "Not allowed",
                                Message = _jumpButtonCondition.GetJumpNotAllowed(destination),
                                MessageType = PopupManager.MessageType.Warning,
                                Buttons = list,
                                ParentTransform = null
                            });
                        }
                        else
                        {
                            _settingsUI = CommonSetupScript.StaticReference.InWorldSettingsUI;
                            // DoneWithSaveMenu is handed to the save flow as its callback, so the
                            // jump is left to that flow rather than started here.
                            _settingsUI.SaveSpaceFlow(DoneWithSaveMenu, null, includeCvis: true, null);
                        }
                    }));
                }
                if (_jumpPopup != null)
                {
                    _jumpPopup.ClosePopup();
                }
                _jumpPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
                {
                    Header = title,
                    Message = description,
                    MessageType = PopupManager.MessageType.Info,
                    Buttons = buttons,
                    ParentTransform = null
                });
            }
        }
    }

    private void DoneWithSaveMenu()
    {
        // Jumps to the recorded destination through the multiplayer manager held by
        // CommonSetupScript, not the one cached in Awake.
        CommonSetupScript.StaticReference.SynergyMultiplayer.JumpToNewContentSpace(_roomDestination);
    }
}
