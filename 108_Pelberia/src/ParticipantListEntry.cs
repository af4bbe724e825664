/*
 * Shows one participant as a list row with a name, an email tooltip, a rounded distance, a
 * permission icon and a mute button. SetupListEntry stores the participant, wires both buttons and
 * calls Refresh. Refresh redraws everything from the stored ParticipantInfo, while RefreshDynamics
 * redraws only the distance. Clicks leave through the two events, and a mute click on a remote
 * participant whose mic is off shows a spinner in place of the mute button for five seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelberia.Common.ContentSystem;
using Synergy.Modules.PopupSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.Synergy.Shared;
using BelvoTo.Synergy.Shared.UI;
using BelvoTo.Utilities;

public class ParticipantListEntry : AbstractListEntry
{
    public ParticipantInfo Participant { get; private set; }

    [SerializeField]
    private Button _muteButton;

    [SerializeField]
    private TMP_Text _titleText;

    [SerializeField]
    private TMP_Text _distanceText;

    [SerializeField]
    private Image _permissionImage;

    [SerializeField]
    private List<Sprite> _permissionIcons;

    [SerializeField]
    private GameObject _muteButtonHolder;

    [SerializeField]
    private GameObject _muteRequestSpinner;

    [SerializeField]
    private List<Sprite> _muteIcons;

    [SerializeField]
    private List<string> _muteHints;

    /// <summary>
    /// Handle to the running spinner coroutine, kept so a repeated click can stop the earlier one
    /// before its timer hides the spinner early.
    /// </summary>
    private Coroutine _unmuteSpinRoutine;

    public event Action<ParticipantInfo> OnParticipantSelected;

    public event Action<ParticipantInfo, bool> OnMuteToggled;

    public void SetupListEntry(ParticipantInfo participant)
    {
        // Participant has to be set before Refresh runs, because Refresh reads it throughout.
        Participant = participant;
        Setup();
        _mainButton.onClick.AddListener(ParticipantButtonClicked);
        _muteButton.onClick.AddListener(MuteToggled);
        Refresh();
    }

    public void Refresh()
    {
        _titleText.text = Participant.DisplayName + (IsLocalPlayer() ? " (you)" : "");
        _mainButton.GetComponent<SynergyTooltipTrigger>().SetTooltip(Participant.Email);
        RefreshUi();
        RefreshDynamics();
        if (_permissionImage != null)
        {
            // Admin or Super_Admin picks icon 0 and Viewer picks icon 1; any other permission
            // leaves -1, which hides the image.
            int iconIndex = -1;
            if (Participant.UserPermission.HasFlag(UserPermission.Admin) || Participant.UserPermission.HasFlag(UserPermission.Super_Admin))
            {
                iconIndex = 0;
            }
            else if (Participant.UserPermission.HasFlag(UserPermission.Viewer))
            {
                iconIndex = 1;
            }
            if (iconIndex < 0)
            {
                _permissionImage.gameObject.SetActive(value: false);
            }
            else
            {
                _permissionImage.sprite = _permissionIcons[iconIndex];
                _permissionImage.gameObject.SetActive(value: true);
            }
        }
        _muteButtonHolder.SetActive(!IsLocalPlayer());
        // A mic that is on, or whose state is not yet defined, uses index 1; only a mic known to
        // be off uses 0. The same index picks both the sprite and the hint.
        int muteIndex = (Participant.MicOn || !Participant.MicOnDefined) ? 1 : 0;
        _muteButton.GetComponentInChildren<Image>().sprite = _muteIcons[muteIndex];
        _muteButton.GetComponent<SynergyTooltipTrigger>().SetTooltip(_muteHints[muteIndex]);
        // Every refresh hides the spinner and shows the mute button again.
        ToggleMuteSpinner(active: false);
    }

    public void RefreshDynamics()
    {
        int distanceRounded = Mathf.RoundToInt(Participant.DistanceInMeters);
        // Mathf.RoundToInt rounds halves to even, so 2.5 shows "2m". A value of -0.4 rounds to 0
        // and shows "0m", while -0.6 rounds to -1 and clears the text, as the local player always
        // does.
        if (distanceRounded >= 0 && !IsLocalPlayer())
        {
            _distanceText.text = distanceRounded + "m";
        }
        else
        {
            _distanceText.text = "";
        }
    }

    private bool IsLocalPlayer()
    {
        return Participant.ActorNumber == Photon.Pun.PhotonNetwork.LocalPlayer.ActorNumber;
    }

    private IEnumerator UnmuteSpinner()
    {
        ToggleMuteSpinner(active: true);
        yield return new WaitForSeconds(5f);
        ToggleMuteSpinner(active: false);
    }

    private void ToggleMuteSpinner(bool active)
    {
        _muteRequestSpinner.SetActive(active);
        _muteButton.gameObject.SetActive(!active);
    }

    private void ParticipantButtonClicked()
    {
        OnParticipantSelected?.Invoke(Participant);
    }

    private void MuteToggled()
    {
        // Clearing the event system selection keeps the mute button from staying in its selected
        // state after the click.
        EventSystem.current.SetSelectedGameObject(null);
        bool newMicOnState = Participant.MicOn || !Participant.MicOnDefined;
        OnMuteToggled?.Invoke(Participant, newMicOnState);
        // A false value, meaning a remote mic known to be off, is treated as an unmute request: a
        // popup confirms it and the spinner restarts.
        if (!newMicOnState && !IsLocalPlayer())
        {
            MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings
            {
                Message = "Requesting unmute",
                MessageType = PopupManager.MessageType.Success
            });
            if (_unmuteSpinRoutine != null)
            {
                StopCoroutine(_unmuteSpinRoutine);
            }
            _unmuteSpinRoutine = StartCoroutine(UnmuteSpinner());
        }
    }
}
