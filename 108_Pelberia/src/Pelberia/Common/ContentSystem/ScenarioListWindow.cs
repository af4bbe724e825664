/*
 * Lists the scenario files of the active content space in one section and lets the user open or
 * delete each file through popups. Awake subscribes to the scenario manager's events and OnDestroy
 * unsubscribes. A deleted scenario rebuilds the list, and a created or opened one hides the
 * window. A delete runs asynchronously: the file is held in _deletingBackendFile so rebuilt
 * entries can mark it busy, and both callbacks clear that field and rebuild again. Only the most
 * recent request popup is tracked, in _popup.
 */
using System.Collections.Generic;
using Common.CVI;
using JetBrains.Annotations;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;

namespace Pelberia.Common.ContentSystem
{
    public class ScenarioListWindow : AbstractListWindow
    {
        /// <summary>
        /// Section objects added by PopulateList; ClearList destroys them and empties this list
        /// before each rebuild.
        /// </summary>
        [UsedImplicitly] private readonly List<GameObject> _listEntryGameObjects = new List<GameObject>();
        
        /// <summary>
        /// Most recent request popup; CloseCurrentPopup closes it before another is shown.
        /// </summary>
        [UsedImplicitly] private SynergyPopup _popup;
        /// <summary>
        /// Non-null while a delete is pending; it blocks further delete requests and flags the
        /// matching entry when the list is rebuilt.
        /// </summary>
        [UsedImplicitly] private BackendFileInfo _deletingBackendFile;
        
        protected override void Awake()
        {
            base.Awake();
            MonoSingleton<ContentSpaceManager>.Instance.GetScenarioManager().ScenarioDeleted += OnScenarioDeleted;
            MonoSingleton<ContentSpaceManager>.Instance.GetScenarioManager().ScenarioCreated += OnScenarioOpened;
            MonoSingleton<ContentSpaceManager>.Instance.GetScenarioManager().ScenarioOpened += OnScenarioOpened;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // SafeInstance is checked so unsubscribing is skipped when the manager or its scenario
            // manager is no longer available during teardown.
            if (MonoSingleton<ContentSpaceManager>.SafeInstance?.GetScenarioManager() != null)
            {
                MonoSingleton<ContentSpaceManager>.Instance.GetScenarioManager().ScenarioDeleted -= OnScenarioDeleted;
                MonoSingleton<ContentSpaceManager>.Instance.GetScenarioManager().ScenarioCreated -= OnScenarioOpened;
                MonoSingleton<ContentSpaceManager>.Instance.GetScenarioManager().ScenarioOpened -= OnScenarioOpened;
            }            
        }

        private void OnScenarioDeleted()
        {
            PopulateList();
        }

        private void OnScenarioOpened()
        {
            HideWindow();
        }

        private void OnOpenScenario(BackendFileInfo backendFile)
        {
            // The window hides only when validation and spawn both succeed; whatever message the
            // last of these calls left in resultMessage is then shown below as an error if it is
            // not null.
            if (CommonSetupScript.StaticReference.ContentBoardSync.ValidateContentSpawn(backendFile, out string resultMessage))
            {
                if (CommonSetupScript.StaticReference.ContentBoardSync.StartContentSpawn(backendFile, transform, out resultMessage))
                {
                    HideWindow();
                }
            }
            
            // if there is a result message, show an error popup
            if (resultMessage != null)
            {
                MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings() {
                    Message = resultMessage,
                    MessageType = PopupManager.MessageType.ERROR
                });
            }
        }

        private void OnDeleteScenario(BackendFileInfo backendFile)
        {
            // Ignores the request while another delete is pending or when no file is given.
            if (_deletingBackendFile != null || backendFile == null) { return; }

            // Closes any earlier popup so _popup only ever refers to the one opened below.
            CloseCurrentPopup();

            RequestPopupSettings settings;

            // if a scenario is currently active, show an error
            if (MonoSingleton<ContentSpaceManager>.Instance.GetScenarioManager().GetCurrentScenario() != null)
            {
                settings = new RequestPopupSettings() {
                    Header = "Error",
                    Message = "Unable to delete scenarios while a scenario is active",
                    MessageType = PopupManager.MessageType.ERROR,
                    Buttons = new List<PopupButton>() {
                        new PopupButton("Ok", null, StylableButton.ColorTheme.BLUE),
                    }
                };
            
                _popup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(settings);
                return;
            }

            // The Delete button's callback captures backendFile, so confirming deletes exactly the
            // file named in the message, while Cancel has no action.
            settings = new RequestPopupSettings()
            {
                Header = "Delete scenario?",
                Message = "Would you like to delete the scenario <b>\"" + backendFile.GetDisplayTitle() + "\"</b>?",
                MessageType = PopupManager.MessageType.INFO,
                Buttons = new List<PopupButton>()
                {
                    new PopupButton("Cancel", null, StylableButton.ColorTheme.BLUE),
                    new PopupButton("Delete", () => DoDeleteScenario(backendFile), StylableButton.ColorTheme.BLUE),
                }
            };

            _popup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(settings);
        }

        private void DoDeleteScenario(BackendFileInfo backendFile)
        {
            CloseCurrentPopup();

            // Set before SetupList so that a rebuild through PopulateList passes true for this
            // file's entry and shows it as busy.
            _deletingBackendFile = backendFile;
            SetupList();

            var progressPopup = MonoSingleton<PopupManager>.Instance.CallProgressSpinner("Deleting scenario");

            MonoSingleton<ContentSpaceManager>.Instance.DeleteScenario(backendFile,
                successCallback: () =>
                {
                    // Cleared before SetupList so the rebuilt entries no longer show this file as
                    // busy.
                    _deletingBackendFile = null;
                    
                    progressPopup.ClosePopup();
                    SetupList();

                    MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings() {
                        Message = "Scenario deleted",
                        MessageType = PopupManager.MessageType.SUCCESS
                    });
                },
                errorCallback: () =>
                {
                    // The list is rebuilt here so the entry's busy state is cleared.
                    _deletingBackendFile = null;
                    
                    progressPopup.ClosePopup();
                    SetupList();

                    MonoSingleton<PopupManager>.Instance.CallFadePopup(new PopupSettings() {
                        Message = "Error deleting scenario. Please try again.",
                        MessageType = PopupManager.MessageType.ERROR
                    });                    
                });
        }

        private void CloseCurrentPopup()
        {
            if (_popup == null) { return; }

            _popup.ClosePopup();
            _popup = null;
        }

        protected override void PopulateList()
        {
            ClearList();

            // With no active content space the list is left empty and base.PopulateList is not
            // reached either.
            if (MonoSingleton<ContentSpaceManager>.SafeInstance?.ActiveContentSpace == null)
            {
                return;
            }
            
            var backendFiles = MonoSingleton<ContentSpaceManager>.Instance.ActiveContentSpace.GetScenarioFiles();
            // A section is added only when there are files, and each file gets an entry under it
            // wired to the open and delete handlers.
            if (backendFiles.Count > 0)
            {
                var listEntry = AddSection();
                _listEntryGameObjects.Add(listEntry.gameObject);
            
                foreach (var backendFile in backendFiles)
                {
                    var newListEntry = listEntry.AddChild(ListEntryPrefab).GetComponent<ScenarioListEntry>();
                    newListEntry.OnOpenScenarioEvent += OnOpenScenario;
                    newListEntry.OnDeleteScenarioEvent += OnDeleteScenario;
                    // The second argument is true only for the entry whose delete is still
                    // pending.
                    newListEntry.SetupListEntry(backendFile, backendFile == _deletingBackendFile);
                }
            }

            base.PopulateList();
        }

        protected override void ClearList()
        {
            // Destroys the tracked section objects and empties the tracking list before the base
            // class clears its own state.
            foreach (var gameObj in _listEntryGameObjects)
            {
                Destroy(gameObj);
            }
            _listEntryGameObjects.Clear();
            
            base.ClearList();
        }
    }
}
