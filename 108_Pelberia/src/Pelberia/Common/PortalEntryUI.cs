/*
 * Shows one existing space as a browser entry and offers two actions on it: placing a portal to
 * that space through a callback the caller supplies, or moving the whole group there. AssignValues
 * must run before any button is pressed, because both actions read the stored entry. The
 * group-travel path also reads training status from the LmsStateHolder fetched in Awake. It asks
 * for confirmation in a popup before jumping to the new space.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using Common.CVI;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using Pelberia.Common.WorldSpaceUI;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.Utilities;

namespace Pelberia.Common
{
    public class PortalEntryUI : BaseEntryUI
    {
        [SerializeField]
        private Button _placePortalBtn;

        [SerializeField]
        private Button _changeSpaceBtn;

        [SerializeField]
        private Button _lowerBluelBtn;

        [SerializeField]
        private TMP_Text _spaceName;

        [SerializeField]
        private TMP_Text _description;

        /// <summary>
        /// Supplied by AssignValues and invoked at the start of GoToSpace, so the browser window
        /// closes before the confirmation popup opens.
        /// </summary>
        private System.Action _closeWindow;

        private System.Action<BackendFileInfo> _spawnPortal;

        private ExistingSpaceDataEntry _existingSpaceDataEntry;

        private LmsStateHolder _lmsState;

        private async void Awake()
        {
            // Resolves asynchronously; GoToSpace reads TrainingStatus from this holder, so it must
            // be set before the change-space button is pressed.
            _lmsState = await SynergyStateManager.GetSingletonAsync<LmsStateHolder>(this);
        }

        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions<PortalEntryUI>(this);
        }

        protected override void Start()
        {
            base.Start();
            // Both the place-portal button and _lowerBluelBtn lead to the same action.
            _placePortalBtn.onClick.AddListener(PlacePortal);
            _lowerBluelBtn.onClick.AddListener(PlacePortal);
            _changeSpaceBtn.onClick.AddListener(GoToSpace);
        }

        public void AssignValues(ExistingSpaceDataEntry data, System.Action closeWindow, System.Action<BackendFileInfo> spawnPortal, bool first = true)
        {
            _closeWindow = closeWindow;
            _spawnPortal = spawnPortal;
            _existingSpaceDataEntry = data;
            _spaceName.text = data.FileInfo.GetDisplayTitle();
            // The null-conditional avoids an exception when the file has no metadata; the
            // description text then receives null.
            _description.text = data.FileInfo.MetaData?.Description;
        }

        public override void HighlightSearchTerms(string[] searchWords)
        {
            base.HighlightSearchTerms(searchWords);
            HighlightWordsInTMP(_spaceName, searchWords);
            HighlightWordsInTMP(_description, searchWords);
        }

        private void PlacePortal()
        {
            _spawnPortal?.Invoke(_existingSpaceDataEntry.FileInfo);
        }

        private void GoToSpace()
        {
            _closeWindow();
            InWorldSettingsUI inWorldSettingsUI = CommonSetupScript.StaticReference.InWorldSettingsUI;
            string originalFileName = _existingSpaceDataEntry.FileInfo.originalFileName;
            // Removes every ".space" occurrence for display, so "Lobby.space" becomes "Lobby"
            // before being shortened with a limit of 30 in the message.
            originalFileName = originalFileName.Replace(".space", "");
            bool authorOrHigher = PermissionManager.AuthorOrHigher();
            // Any status other than Completed counts as unsaved progress and switches the popup to
            // the incomplete-steps warning.
            bool unsavedProgress = _lmsState.TrainingStatus.Value != LmsStateHolder.TrainingStatusEnum.Completed;
            string header = "Group travel";
            string message = unsavedProgress ? "Incomplete steps - Are your sure you wish to travel to another space?" : ("Move everybody to " + TextUtil.StringWithMaxCharacters(originalFileName, 30) + "?");
            List<PopupButton> buttons = new List<PopupButton>();
            buttons.Add(new("Cancel"));
            buttons.Add(new("Travel now", Travel));
            // Saving is offered only to authors or higher and only when training is completed; its
            // callback saves the space and then travels.
            if (authorOrHigher && !unsavedProgress)
            {
                buttons.Add(new PopupButton("Save first", delegate
                {
                    // The settings UI is looked up again when the button is clicked, not taken
                    // from when the popup was built.
                    inWorldSettingsUI = CommonSetupScript.StaticReference.InWorldSettingsUI;
                    inWorldSettingsUI.SaveSpace(Travel, null, true, null);
                }));
            }
            MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
            {
                Header = header,
                Message = message,
                MessageType = PopupManager.MessageType.Question,
                Buttons = buttons
            });
        }

        /// <summary>
        /// Shared by both travel buttons; jumps the multiplayer session to this entry's space file.
        /// </summary>
        private void Travel()
        {
            CommonSetupScript.StaticReference.SynergyMultiplayer.JumpToNewContentSpace(_existingSpaceDataEntry.FileInfo);
        }
    }
}
