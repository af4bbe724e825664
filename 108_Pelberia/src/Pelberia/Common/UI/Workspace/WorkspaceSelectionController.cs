/*
 * Builds and clears the workspace selection list as the user's login state changes. Once
 * SynergyUserState exists, it subscribes to login changes and hooks the logout and back buttons.
 * States for choosing an organization or workspace rebuild the list, and error and discovery
 * states clear it. The list has one section per organization and buttons for its workspaces, both
 * sorted ignoring case, and a click passes the workspace to the user state's callback handler.
 * _workSpaceEntries keeps the sections so their layout can be refreshed after building and on
 * enable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelberia.Common.ContentSystem;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.InternalBackend;

namespace Pelberia.Common.UI.Workspace
{
    /// <summary>
    /// Component for handling the workspace selection components.
    /// </summary>
    public class WorkspaceSelectionController : MonoBehaviour
    {
        /// <summary>
        /// Data structure to hold workspace-related information.
        /// </summary>
        public struct ListItem
        {
            public string DisplayText;
            public WorkspaceAccess Workspace;

            /// <summary>
            /// Leaves Workspace null, which WorkspaceSelectionButton shows as a non-interactive
            /// entry.
            /// </summary>
            public ListItem(string displayText) // For headers
            {
                this.DisplayText = displayText;
                this.Workspace = null;
            }

            /// <summary>
            /// Takes its text from the workspace, so a null workspace throws here.
            /// </summary>
            public ListItem(WorkspaceAccess workspace) // For buttons
            {
                this.DisplayText = workspace.WorkspaceDisplayName;
                this.Workspace = workspace;
            }
        }
        
        [SerializeField] private Transform _workspacesParent;
        [SerializeField] private WorkspaceSelectionButton _workspaceButtonTemplate;

        [SerializeField] private Button _logoutButton;
        [SerializeField] private Button _backButton;

        [SerializeField] private SectionListEntry _sectionPrefab;

        private SynergyUserState _userState;
        
        private void Awake()
        {
            // Subscriptions and button listeners are set only after the user state singleton is
            // available.
            SynergyStateManager.WaitForSingleton<SynergyUserState>(this, OnUserStateAvailable);
        }

        private void OnUserStateAvailable()
        {
            _userState = SynergyStateManager.GetSingleton<SynergyUserState>(false);
            SynergyStateManager.Subscribe(this, OnLoginStateChanged, 
                _userState.UserLoginState);
            
            _logoutButton?.onClick.AddListener(LogoutButtonClicked);
            _backButton?.onClick.AddListener(BackButtonClicked);
        }

        private void LogoutButtonClicked()
        {
            // The list is cleared before logging out, so old workspaces are not left showing.
            ClearWorkspaceSelection();
            _userState.CallbackHandler.UserLogout();
        }

        private void BackButtonClicked()
        {
            _userState.CallbackHandler.UserBackFromWorkSpaceSelect();
        }
        
        /// <summary>
        /// Called when the user login state has changed in the <see cref="SynergyUserState"/>. This is used to clear the workspace select
        /// fields when logging out, and preparing the buttons when available.
        /// </summary>
        private void OnLoginStateChanged()
        {
            // Any other state leaves the list as it is.
            switch (_userState.UserLoginState.Value)
            {
                case SynergyUserState.LoginState.Error:
                case SynergyUserState.LoginState.InvalidAccount:
                case SynergyUserState.LoginState.StartDiscovery:
                    ClearWorkspaceSelection();
                    return;
                case SynergyUserState.LoginState.OnOrganizationSelect:
                case SynergyUserState.LoginState.WorkspaceSwitch:
                case SynergyUserState.LoginState.MigrateAccountOptionsPoll:   
                    SetupWorkspaceSelectButtons();
                    return;
                default:
                    return;
            }
        }

        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions(this);
        }
        
        private void SetupWorkspaceSelectButtons()
        {
            // Clearing first keeps repeated state changes from duplicating sections.
            ClearWorkspaceSelection();
            // Comparing ToUpper names sorts regardless of case, e.g. "alpha" before "Beta"; a null
            // name throws.
            foreach (OrganizationAccess organizationAccess in _userState.UserOrganizationInfo.Value.UserAccessResponse.organizationAccess.OrderBy(org => org.OrganizationName.ToUpper()))
            {
                // Create a SectionListEntry for the organization
                SectionListEntry organizationEntry = Instantiate(_sectionPrefab, _workspacesParent);
                organizationEntry.SetTitle(organizationAccess.OrganizationName);

                // Create a WorkspaceSelectionButton for each workspace
                foreach (WorkspaceAccess workspace in organizationAccess.Workspaces.OrderBy(workspace => workspace.WorkspaceDisplayName.ToUpper()))
                {
                    WorkspaceSelectionButton button = organizationEntry.AddChild(_workspaceButtonTemplate);
                    button.Initialize(new ListItem(workspace), OnWorkspaceSelected);
                }

                _workSpaceEntries.Add(organizationEntry);
            }
            
            LayoutButtons();
        }
        
        private void ClearWorkspaceSelection()
        {
            // Destroy takes effect at the end of the frame, but _workSpaceEntries is cleared right
            // away, so LayoutButtons no longer touches these sections.
            foreach (Transform child in _workspacesParent)
            {
                Destroy(child.gameObject);
            }
            _workSpaceEntries.Clear();
        }
        
        /// <summary>
        /// For selecting the workspace to connect to.
        /// We just notify the app adapter observers since the application will need to know this change.
        /// </summary>
        private void OnWorkspaceSelected(WorkspaceAccess workspace)
        {
            _userState.CallbackHandler.UserSelectWorkSpace(workspace);
        }

        /// <summary>
        /// Sections created since the last clear; LayoutButtons walks this list.
        /// </summary>
        private List<SectionListEntry> _workSpaceEntries = new List<SectionListEntry>();

        private void OnEnable()
        {
            // Lays the sections out again each time the component is enabled, including sections
            // built while it was inactive.
            LayoutButtons();
        }
        
        private void LayoutButtons()
        {
            foreach (SectionListEntry workspaceEntry in _workSpaceEntries)
            {
                workspaceEntry.ForceRefreshLayout();
            }
        }

        /// <summary>
        /// Only deactivates the object; the list is kept and laid out again by OnEnable.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
