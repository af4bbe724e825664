/*
 * Drives an in-app user menu of workspace, legal, analytics, offline and account actions, each
 * shown in its own canvas group or popup. On Awake it hides every group, then asynchronously
 * fetches the platform, user and backend-settings singletons and subscribes to login-state and
 * analytics opt-out changes. Button listeners are attached only after those awaits finish, and
 * they are removed on destroy. Login-state changes decide which buttons and root content are
 * visible. Popups opened from here go through one tracked field, so opening a new one first closes
 * the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.CVI;
using Common.UI.Scripts;
using Newtonsoft.Json;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using Pelberia.Common.Procedures;
using Pelberia.Common.Setup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Synergy.Shared.DeepLink;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;
using BelvoTo.Synergy.IdentityClient;

namespace Pelberia.Common.UserMenu
{
    /// <summary>
    /// Relies on the base menu for the root canvas group, opening and closing groups, and the
    /// menu's own show and hide animation.
    /// </summary>
    public class UserMenu : CanvasGroupMenu
    {
        [Header("Canvas Groups")]
        [SerializeField] private CanvasGroup _workspaceMenuCanvasGroup;
        /// <summary>
        /// Shown by the legal and analytics button and left through its own close button, which
        /// returns to the root group.
        /// </summary>
        [SerializeField] private CanvasGroup _analyticsCanvasGroup;

        [Header("Menu Buttons")]
        [SerializeField] private Button _changeWorkspaceButton;
        [SerializeField] private Button _manageWorkspaceButton;
        [SerializeField] private Button _tipsTricksButton;
        [SerializeField] private Button _goOfflineButton;
        [SerializeField] private Button _procedureBuilderButton;
        [SerializeField] private Button _nameAvatarButton;
        [SerializeField] private Button _legalAnalyticsButton;
        [SerializeField] private Button _termsConditionsButton;
        [SerializeField] private Button _mozillaLicenseButton;
        [SerializeField] private Button _apacheLicenseButton;
        [SerializeField] private Button _unityAnalytics;
        [SerializeField] private Button _deleteUserButton;
        [SerializeField] private Button _optOutAnalyticsButton;
        /// <summary>
        /// Shows participation, not opt-out: it is on when the user has not opted out of analytics.
        /// </summary>
        [SerializeField] private Toggle _optOutAnalyticsToggle;
        [SerializeField] private Button _exitOfflineModeBtn;

        [Header("Root Menu Components")]
        [SerializeField] private GameObject _rootMenu;
        [SerializeField] private GameObject _tipsTricksDisplay;
        [SerializeField] private GameObject _downloadSpacesForOfflineMenu;
        [SerializeField] private GameObject _procedureBuilderMenu;

        [Header("Buttons from Layouts")]
        [SerializeField] private Button _tipsTricksCloseButton;

        [Header("Other")]
        [SerializeField] private RectTransform _mainMenuUiRect;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _closeWorkspaceSelectionButton;
        [SerializeField] private Button _closeLegalAnalyticsButton;
        /// <summary>
        /// Visible only while the menu is open, so a click anywhere outside closes it the same way
        /// as the normal close button.
        /// </summary>
        [SerializeField] private Button _fullScreenCloseButton;
        [SerializeField] private TMP_Text _versionText;
        /// <summary>
        /// On visionOS, terms and privacy text are shown here instead of sending the user to a
        /// browser.
        /// </summary>
        [SerializeField] private LegalTextPopup _legalTextPopup;

        /// <summary>
        /// Filled in asynchronously by InitMenu; it stays null until the awaits there complete.
        /// </summary>
        private SynergyUserState _userState;
        private PlatformState _platformState;
        /// <summary>
        /// Fetched after the user-state subscription is made, so login-state callbacks can run
        /// before this is set.
        /// </summary>
        private SynergyBackendUserSettings _backendSettings;
        /// <summary>
        /// The one popup this menu owns; CloseActivePopup closes and clears it before any new popup
        /// is stored here.
        /// </summary>
        private PelberiaPopup _activePopup;

        private void Awake()
        {
            // Hiding the groups first means the menu starts closed while InitMenu is still
            // awaiting state.
            CloseAllCanvasGroups();
            // Not awaited: Awake returns at once, and the rest of the setup finishes later when
            // the state singletons resolve.
            InitMenu();
        }

        protected override void CloseAllCanvasGroups()
        {
            base.CloseAllCanvasGroups();
            CloseCanvasGroup(_workspaceMenuCanvasGroup, true, true);
            CloseCanvasGroup(_analyticsCanvasGroup, true, true);
            // The full-screen catcher would otherwise block input behind a closed menu.
            _fullScreenCloseButton.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // Listeners may never have been added if InitMenu had not finished; removing an absent
            // UnityEvent listener does nothing, so this stays harmless.
            RemoveButtonListeners();
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        public override void OpenMenu(bool immediately = false)
        {
            base.OpenMenu(immediately);
            // Shown after the base open, so it appears together with the menu.
            _fullScreenCloseButton.gameObject.SetActive(true);
        }

        public override async Task CloseMenu(bool immediately = false)
        {
            await base.CloseMenu(immediately);
            // Hidden only once the base close has finished, so it keeps catching clicks while the
            // menu is closing.
            _fullScreenCloseButton.gameObject.SetActive(false);
        }

        private async void InitMenu()
        {
            // Platform state must be available before the tips button visibility is decided below,
            // and user state before its subscription.
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            // Subscribed before backend settings are fetched, which is why OnUserLoginStateChanged
            // checks _backendSettings for null.
            SynergyStateManager.Subscribe(this, OnUserLoginStateChanged, _userState.UserLoginState);

            // The tips button is shown only on 2D platforms.
            _tipsTricksButton.gameObject.SetActive((bool)_platformState.Is2dPlatform);
            
            _backendSettings = await SynergyStateManager.GetSingletonAsync<SynergyBackendUserSettings>(this);
            SynergyStateManager.Subscribe(this, OnAnalyticsOptOutSettingsChanged, _backendSettings.OptedOutOfUnityAnalytics);
        
            // Done last, so every handler can use the three state fields without null checks for
            // them.
            AddButtonListeners();
            SetVersionText();
        }
        
        private void OnAnalyticsOptOutSettingsChanged()
        {
            // Relies on the enum order: any state at or after LoggedIn counts as logged in. Before
            // login, the toggle is left alone and set later by OnUserLoginStateChanged.
            if (_userState.UserLoginState.Value >= SynergyUserState.LoginState.LoggedIn)
            {
                _optOutAnalyticsToggle.isOn = !_backendSettings.OptedOutOfUnityAnalytics.Value;
            }
        }
        
        private void SetVersionText()
        {
            _versionText.text = $"Version {ApplicationInformationUtility.Instance.VersionString}";
        }

        private void OnUserLoginStateChanged()
        {
            // WorkspaceJoined (signed in online and in the workspace) and OfflineLoggedIn rebuild
            // the root menu and the builder and delete buttons. Other states leave them as they
            // were, except LoggingOut and LoginError below.
            if (_userState.UserLoginState.Value == SynergyUserState.LoginState.WorkspaceJoined ||
                _userState.UserLoginState.Value == SynergyUserState.LoginState.OfflineLoggedIn)
            {
                _rootMenu.SetActive(true);
                if (_backendSettings != null)
                {
                    // Uses the StateField's conversion to bool rather than .Value, with the same
                    // result as in OnAnalyticsOptOutSettingsChanged.
                    _optOutAnalyticsToggle.isOn = !_backendSettings.OptedOutOfUnityAnalytics;
                }

                // The builder button needs all four: platform support, a builder workspace, an
                // Admin or Facilitator role, and not being on the shared common workspace. For
                // example, a Facilitator in a builder workspace on a supported platform still
                // loses the button on the shared workspace.
                _procedureBuilderButton.gameObject.SetActive(
                    _platformState.IsProcedureBuilderSupportedOnPlatform 
                    && _userState.SelectedWorkSpace.Value.IsBuilder && 
                    _userState.SelectedWorkSpace.Value.Role is SynergyRole.Admin or SynergyRole.Facilitator 
                    && !CommonSetupScript.StaticReference.UserManager.IsOnSharedCommonWorkspace());

                // A missing organisation info, access response or flag counts as not locked, so
                // the delete button still appears for a Pelberia login.
                bool editLocked = _userState.UserOrganizationInfo?.Value?.UserAccessResponse?.EditLocked ?? false;
                // Deletion is offered only for one specific login type and only when edit access
                // is not locked.
                bool userDeleteCondition = LoginHolder.GetLoginType() == SynergyUserState.UserLoginType.Pelberia &&
                                           !editLocked;
                _deleteUserButton.gameObject.SetActive(userDeleteCondition);
            }
            else if (_userState.UserLoginState.Value == SynergyUserState.LoginState.LoggingOut)
            {
                // Hides account actions at once so they cannot be used while logout is in
                // progress.
                _procedureBuilderButton.gameObject.SetActive(false);
                _deleteUserButton.gameObject.SetActive(false);
                // On VR the whole root content is hidden during logout; other platforms keep it
                // visible.
                if (_platformState.IsVR)
                {
                    _rootMenu.SetActive(false);
                }
            }
            else if (_userState.UserLoginState.Value == SynergyUserState.LoginState.LoginError)
            {
                // Closes without animation and is not awaited; the return ends the handler here.
                CloseMenu(true);
                return;
            }
        }

        private void AddButtonListeners()
        {
            _changeWorkspaceButton.onClick.AddListener(OnChangeWorkspaceButtonClicked);
            _manageWorkspaceButton.onClick.AddListener(OnManageWorkspaceButtonClicked);
            _closeWorkspaceSelectionButton.onClick.AddListener(OnCloseWorkspaceButtonClicked);
            _closeLegalAnalyticsButton.onClick.AddListener(OnCloseLegalAnalyticsButtonClicked);
            _closeButton.onClick.AddListener(OnCloseMenuButtonClicked);
            _fullScreenCloseButton.onClick.AddListener(OnCloseMenuButtonClicked);
            _legalAnalyticsButton.onClick.AddListener(OnLegalAnalyticsButtonClicked);
            _termsConditionsButton.onClick.AddListener(OnTermsAndConditionsButtonClicked);
            _mozillaLicenseButton.onClick.AddListener(OnMozillaLicenseButtonClicked);
            _apacheLicenseButton.onClick.AddListener(OnApacheLicenseButtonClicked);
            _unityAnalytics.onClick.AddListener(OnUnityAnalyticsButtonClicked);
            _deleteUserButton.onClick.AddListener(OnDeleteUserButtonClicked);
            _optOutAnalyticsButton.onClick.AddListener(OnOptOutButtonClicked);
            _nameAvatarButton.onClick.AddListener(OnNameAvatarButtonClicked);
            _tipsTricksButton.onClick.AddListener(OnTipsTricksButtonClicked);
            _goOfflineButton.onClick.AddListener(OnGoOfflineClicked);
            _procedureBuilderButton.onClick.AddListener(OnProcedureBuilderButtonClicked);
            
            // The tips close button is optional, so a missing reference skips it instead of
            // failing; RemoveButtonListeners mirrors this.
            _tipsTricksCloseButton?.onClick.AddListener(OnTipsTricksCloseButtonClicked);
            _exitOfflineModeBtn.onClick.AddListener(OnExitOfflineModeClicked);
        }

        /// <summary>
        /// Must mirror AddButtonListeners one for one, since a handler left out here stays attached
        /// to its button after this object is destroyed.
        /// </summary>
        private void RemoveButtonListeners()
        {
            _changeWorkspaceButton.onClick.RemoveListener(OnChangeWorkspaceButtonClicked);
            _manageWorkspaceButton.onClick.RemoveListener(OnManageWorkspaceButtonClicked);
            _closeWorkspaceSelectionButton.onClick.RemoveListener(OnCloseWorkspaceButtonClicked);
            _closeLegalAnalyticsButton.onClick.RemoveListener(OnCloseLegalAnalyticsButtonClicked);
            _closeButton.onClick.RemoveListener(OnCloseMenuButtonClicked);
            _fullScreenCloseButton.onClick.RemoveListener(OnCloseMenuButtonClicked);
            _legalAnalyticsButton.onClick.RemoveListener(OnLegalAnalyticsButtonClicked);
            _termsConditionsButton.onClick.RemoveListener(OnTermsAndConditionsButtonClicked);
            _mozillaLicenseButton.onClick.RemoveListener(OnMozillaLicenseButtonClicked);
            _apacheLicenseButton.onClick.RemoveListener(OnApacheLicenseButtonClicked);
            _unityAnalytics.onClick.RemoveListener(OnUnityAnalyticsButtonClicked);
            _deleteUserButton.onClick.RemoveListener(OnDeleteUserButtonClicked);
            _optOutAnalyticsButton.onClick.RemoveListener(OnOptOutButtonClicked);
            _nameAvatarButton.onClick.RemoveListener(OnNameAvatarButtonClicked);
            _tipsTricksButton.onClick.RemoveListener(OnTipsTricksButtonClicked);
            _goOfflineButton.onClick.RemoveListener(OnGoOfflineClicked);
            _procedureBuilderButton.onClick.RemoveListener(OnProcedureBuilderButtonClicked);
            
            _tipsTricksCloseButton?.onClick.RemoveListener(OnTipsTricksCloseButtonClicked);
            _exitOfflineModeBtn.onClick.RemoveListener(OnExitOfflineModeClicked);
        }

        /// <summary>
        /// A two-step confirmation: the first Delete replaces its popup with a second one, and only
        /// that second Delete runs PerformUserDeletion. Both Cancel buttons pass no action.
        /// </summary>
        private  void OnDeleteUserButtonClicked()
        {
            CloseActivePopup();
            _activePopup = PopupManager.Instance.CallRequestPopup(new RequestPopupSettings()
            {
                Header = "Delete user?",
                Message = "Are you sure you want to delete the currently logged in user?",
                MessageType = PopupManager.MessageType.Error,
                Buttons = new List<PopupButton>
                {
                    new PopupButton("Cancel", null, StylableButton.ColorTheme.Primary ),
                    new PopupButton("Delete", () =>
                    {
                        // The first popup is closed and replaced, so only the final confirmation
                        // stays tracked in _activePopup.
                        CloseActivePopup();
                        _activePopup = PopupManager.Instance.CallRequestPopup(new RequestPopupSettings
                        {
                            Header = "Confirm delete",
                            Message = "Deleting the currently logged in user cannot be undone. Are you sure?",
                            MessageType = PopupManager.MessageType.Error,
                            Buttons = new List<PopupButton>
                            {
                                new PopupButton("Cancel", null, StylableButton.ColorTheme.Primary),
                                new PopupButton("Delete", PerformUserDeletion, StylableButton.ColorTheme.Error)
                            }
                        });
                    }, StylableButton.ColorTheme.Error)
                }
            });
            
           
        }

        /// <summary>
        /// async void, so failures cannot reach the caller. Success ends with logout and returns. A
        /// missing callback handler or any exception falls through to the error popup below.
        /// </summary>
        private async void PerformUserDeletion()
        {
            try
            {
                if (_userState?.CallbackHandler != null)
                {
                    // The success popup and logout run only after this await completes without
                    // throwing.
                    await _userState.CallbackHandler.UserDelete();
                    Debug.Log("Successfully deleted user");
                    PopupManager.Instance.CallFadePopup(new PopupSettings()
                    {
                        Message = "User successfully deleted.",
                        MessageType = PopupManager.MessageType.Info
                    });

                    // Logs the deleted user out right after the success message.
                    DoLogout();
                    return;
                }
            }
            catch (Exception) { }

            Debug.LogError("Error deleting user");
            // This error popup is not stored in _activePopup, so CloseActivePopup will not close
            // it.
            PopupManager.Instance.CallRequestPopup(new RequestPopupSettings
            {
                Header = "Error",
                Message = "Error deleting user. Please try again later.",
                MessageType = PopupManager.MessageType.Warning,
                Buttons = new List<PopupButton> {  new PopupButton("Ok") }
            });
        }

        private void DoLogout()
        {
            if (_userState != null)
            {
                // Does nothing when there is no callback handler.
                _userState.CallbackHandler?.UserLogout();
            }
        }

        private void OnTermsAndConditionsButtonClicked()
        {
            // visionOS shows the terms in the app instead of opening a browser; the other license
            // buttons have no such branch.
            if(_platformState.IsVisionOS)
            {
                _legalTextPopup.Show(LegalTextPopup.TextType.TermsAndConditions);
                return;
            }
            OpenLicensePage("Open terms & conditions", "https://product.example/terms-and-conditions/");
        }

        private void OnMozillaLicenseButtonClicked()
        {
            OpenLicensePage("Open Mozilla Public license", "https://www.mozilla.org/en-US/MPL/2.0/");
        }
        
        private void OnApacheLicenseButtonClicked()
        {
            OpenLicensePage("Open Apache 2.0 license", "https://github.com/mozilla/pdf.js/blob/9596d702a993bf3fc8a9a3694bf960ee0b83cbda/LICENSE");
        }

        private void OnUnityAnalyticsButtonClicked()
        {
            if(_platformState.IsVisionOS)
            {
                _legalTextPopup.Show(LegalTextPopup.TextType.PrivacyPolicy);
                return;
            }
            OpenLicensePage("Open Analytics", "https://product.example/legal/");
        }

        /// <summary>
        /// The header serves both as the popup title and as the confirm button's label. The message
        /// warns that the app will be left and then shows the URL on a new line.
        /// </summary>
        private void OpenLicensePage(string header, string url)
        {
            string message = "This action will leave the application and open a browser window. \n" + url;

            // Cancel closes the tracked popup. The confirm button only opens the URL and does not
            // close the popup itself.
            List<PopupButton> popupButtons = new List<PopupButton>
            {
                new PopupButton("Cancel", CloseActivePopup, StylableButton.ColorTheme.Primary ),
                new PopupButton(header, () =>
                {
                    Application.OpenURL(url);
                }, StylableButton.ColorTheme.Primary)
            };
            
            // Any earlier popup is closed before the new one is stored, so at most one tracked
            // popup exists.
            CloseActivePopup();
            _activePopup = PopupManager.Instance.CallRequestPopup(new RequestPopupSettings()
            {
                Header = header,
                Message = message,
                MessageType = PopupManager.MessageType.Info,
                Buttons = popupButtons
            });
        }

        private void OnOptOutButtonClicked()
        {
            StateField<bool> optedOut = _backendSettings.OptedOutOfUnityAnalytics;

            // Opting back in needs no confirmation: with optedOut true, this sends false at once
            // and shows no popup.
            if (optedOut)
            {
                _backendSettings.CallbackHandler.SetOptOutAnalytics(!optedOut);
                return;
            }
            
            // The lambda captures the StateField, not its value, so !optedOut is worked out at
            // click time. With optedOut false when clicked, true is sent.
            List<PopupButton> popupButtons = new List<PopupButton>
            {
                new PopupButton("Opt out", () => { _backendSettings.CallbackHandler.SetOptOutAnalytics(!optedOut);},
                    StylableButton.ColorTheme.Primary),
                new PopupButton("Cancel", CloseActivePopup, StylableButton.ColorTheme.Primary),
            };

            // Cancel and a prior popup both go through CloseActivePopup, so the opt-out popup
            // replaces any other one.
            CloseActivePopup();
            _activePopup = PopupManager.Instance.CallRequestPopup(new RequestPopupSettings()
            {
                Header = "Opting out of analytics",
                Message = "By choosing to opt-out, you're indicating that you don't want to participate in our analytics program. \n\n Here's what you should know: " +
                          "\n- Your Privacy: Rest assured, we don't connect any data to your identity. Everything is considered as a whole; your name is never linked to it. " +
                          "\n- Data Deletion: Opting out means we'll delete all data collected from you. This includes insights that could have helped us address pain points for users like you. " +
                          "\n\nYour voice matters, and we respect your choice. If you have questions, check our FAQs or get in touch. Thank you for being a part of our journey!",
                MessageType = PopupManager.MessageType.Error,
                Buttons = popupButtons
            });
        }

        private void OnCloseLegalAnalyticsButtonClicked()
        {
            // Returns from the legal and analytics group to the root group held by the base class.
            OpenCanvasGroup(_rootMenuCanvasGroup);
        }

        private void OnLegalAnalyticsButtonClicked()
        {
            OpenCanvasGroup(_analyticsCanvasGroup);
        }

        private void OnChangeWorkspaceButtonClicked()
        {
            OpenCanvasGroup(_workspaceMenuCanvasGroup);
        }

        private void OnManageWorkspaceButtonClicked()
        {
            OpenWebManager();
        }

        private void OpenWebManager()
        {
            // The portal URL is read when the popup is built and then used for both the message
            // and the button.
            var url = BackendEnvironmentSetup.GetPortalUrl();
            var popupButtons = new List<PopupButton>
            {
                new PopupButton("Cancel", CloseActivePopup, StylableButton.ColorTheme.Primary ),
                new PopupButton("Open manager", () =>
                {
                    // The analytics event is recorded only when the user confirms, not when the
                    // popup opens.
                    new CustomAnalyticsEvent("WebManagerFromApp", new Dictionary<string, object>{{"Opened", true}});
                    OpenUrlHelper.OpenUrl(url);
                }, StylableButton.ColorTheme.Primary)
            };
            
            CloseActivePopup();
            _activePopup = PopupManager.Instance.CallRequestPopup(new RequestPopupSettings()
            {
                Header = "Open PelberiaXR Manager",
                Message = "This action will leave the application and open a browser window. \n" + url,
                MessageType = PopupManager.MessageType.Info,
                Buttons = popupButtons
            });
        }

        private void OnNameAvatarButtonClicked()
        {
            // Changing the flow state is all this does; whatever reacts to NameAvatarSelect
            // handles the screen change.
            _userState.UserFlowState.Set(SynergyUserState.FlowState.NameAvatarSelect);
        }

        private void CloseActivePopup()
        {
            // Makes repeat calls harmless, since callers use it before every new popup and as a
            // Cancel action.
            if (_activePopup == null) { return; }
            
            _activePopup.ClosePopup();
            // Cleared so a later call does not try to close the same popup twice.
            _activePopup = null;
        }

        private void OnCloseWorkspaceButtonClicked()
        {
            // Returns from workspace selection to the root group.
            OpenCanvasGroup(_rootMenuCanvasGroup);
        }
        
        private void OnCloseMenuButtonClicked()
        {
            // Not awaited; the close runs on its own and hides the full-screen button when it
            // finishes.
            CloseMenu();
        }

        private void OnTipsTricksButtonClicked()
        {
            // The tips display is optional; without it the click does nothing and no analytics
            // event is sent.
            if (_tipsTricksDisplay != null)
            {
                _tipsTricksDisplay.SetActive(true);
                new CustomAnalyticsEvent("TipsAndTricks", new Dictionary<string, object>{{"Opened", true}});
            }
        }

        private void OnProcedureBuilderButtonClicked()
        {
            // Without a builder menu reference the click does nothing, and this menu stays open.
            if (_procedureBuilderMenu != null)
            {
                // This menu starts closing before the builder opens; the close is not awaited.
                CloseMenu();
                _procedureBuilderMenu.GetComponent<ProcedureBuilderMenu>().Open();
                // Records the device model, device ID and login name along with the event.
                new CustomAnalyticsEvent("PBOpenBuilderMenu", new Dictionary<string, object>
                {
                    {"System", SystemInfo.deviceModel }, {"DeviceID", SystemInfo.deviceUniqueIdentifier },
                    {"User", _userState.UserLoginName }
                });
            }
        }

        private void OnGoOfflineClicked()
        {
            // Without the offline browser reference the click does nothing.
            if (_downloadSpacesForOfflineMenu != null)
            {
                CloseMenu();
                new CustomAnalyticsEvent("RequestGoOffline", new Dictionary<string, object>{});
                // The flow state is set to offline downloading before the browser is activated, so
                // listeners to that state see it first.
                _userState.UserFlowState.Set(SynergyUserState.FlowState.OfflineDownloadSpaces);
                _downloadSpacesForOfflineMenu.GetComponent<DownloadSpaceOfflineBrowser>().ActivateMenu();
            }
        }
        
        private void OnExitOfflineModeClicked()
        {
            CloseMenu();
            // Reachability is checked once when clicked and picks the header, message, type and
            // confirm label; for example, with no network the button reads "Exit anyway" and the
            // popup is a warning.
            bool hasInternet = Application.internetReachability != NetworkReachability.NotReachable;
            var popupButtons = new List<PopupButton>
            {
                new PopupButton("Cancel", null, StylableButton.ColorTheme.Primary ),
                new PopupButton(hasInternet ? "Exit" : "Exit anyway", () =>
                {
                    // Offline exit is prepared before the analytics event is recorded; Cancel
                    // passes no action.
                    SpecialStateEntryPoint.Instance.PrepExitOfflineMode();
                    new CustomAnalyticsEvent("RequestExitOffline", new Dictionary<string, object>{});
                }, StylableButton.ColorTheme.Error)
            };
            
            CloseActivePopup();
            _activePopup = PopupManager.Instance.CallRequestPopup(new RequestPopupSettings()
            {
                Header = hasInternet ? "Exit offline mode?" : "No internet connection",
                Message = hasInternet ? "Are you sure you want to exit offline mode?" : "You don't appear to have an internet connection. Are you sure you want to exit offline mode?",
                MessageType = hasInternet ? PopupManager.MessageType.Error : PopupManager.MessageType.Warning,
                Buttons = popupButtons
            });
        }

        private void OnTipsTricksCloseButtonClicked()
        {
            if (_tipsTricksDisplay != null)
            {
                // Hides only the tips display; the user menu is not reopened here.
                _tipsTricksDisplay.SetActive(false);
            }
        }
    }
}
