/*
 * Drives a login panel where the user enters an email, and Continue, the arrow or submit asks the
 * server which login flow that address uses. The answer either fades in a password field for a
 * username-password login or opens a single sign-on browser. The shared _userLoginFlowTypeResult
 * and the _isRequestingUserLoginFlowType flag are the state that UpdateUiState turns into button,
 * spinner and field visibility, and that RequestLogin and Submit read to pick a login call.
 * Changes in the shared user state (login name, auto-login, login state, latest error) arrive
 * through subscriptions made in Start and clear fields, show popups or restart the lookup. On VR
 * the panel is also the keyboard's callback handler, receiving whole-text updates and submits for
 * the focused field.
 */
#pragma warning disable ODR0001

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.Synergy.IdentityClient;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;
using Rect = UnityEngine.Rect;

namespace Pelberia.Common.UI
{
    public class LoginPanelController : MonoBehaviour, VRKeyboardUserState.ICallbackHandler
    {

        /// <summary>
        /// Opened in an external browser, after a confirmation popup, by MakeSupportTicket on
        /// desktop and Apple platforms.
        /// </summary>
        public const string BookADemoURL = "https://support.example/kb-tickets/new";
        /// <summary>
        /// Appended after a slash to the storage manager's full endpoint URL, with the email passed
        /// as a URL-encoded query parameter.
        /// </summary>
        public const string RequestUserLoginFlowTypeEndpoint = "users/check-idp";

        [SerializeField] private TMP_InputField _nameField;
        [SerializeField] private TMP_InputField _passwordField;
        [SerializeField] private CanvasGroup _passwordCanvasGroup;
        [SerializeField] private GameObject _usernameSpinner;
        [SerializeField] private Toggle _stayLoginToggle;
        [SerializeField] private Toggle _showPasswordToggle;

        [SerializeField] private Button _loginButton;
        [SerializeField] private Button _continueButton;
        [SerializeField] private Button _continueArrowButton;
        [SerializeField] private Button _forgotPasswordButton;
        [SerializeField] private CanvasGroup _forgotPasswordCanvasGroup;
        [SerializeField] private AutoFitHeightToChildren _autoFitLoginInputFieldsGroupHeight;

        /// <summary>
        /// The attribute lets Unity load a reference serialized under the name given in it into
        /// this field.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_createFreeUserButton")]
        private Button _bookADemoButton;

        private SynergyUserState _userState;
        private PlatformState _platformState;

        private VrKeyboardState _vrKeyboardState;
        private VRKeyboardUserState _vrKeyboardUserState;

        private Coroutine _deselectInputFieldsCoroutine;

        /// <summary>
        /// Result of the last flow lookup. Every visibility rule in UpdateUiState and the branch in
        /// RequestLogin and Submit read it, and ClearUserLoginFlowResult swaps in a fresh default
        /// instance whenever the email changes or a lookup or login fails.
        /// </summary>
        private UserLoginFlowTypeResult _userLoginFlowTypeResult = new();
        /// <summary>
        /// Only the forgot-password result popup and the open-URL confirmation are tracked here, so
        /// CloseActivePopup can close the previous one before showing another; other popups in this
        /// class are not stored.
        /// </summary>
        private PelberiaPopup _activePopup;

        private class UserLoginFlowTypeResult
        {
            /// <summary>
            /// Filled from the server reply by RequestUserLoginFlowTypeFromServer. A fresh instance
            /// leaves it at the enum's default value, IsEditLocked false, and UserState
            /// Unconfirmed.
            /// </summary>
            public SynergyUserState.UserLoginType UserLoginType;
            public bool IsEditLocked;
            public SynergyUserState.UserState UserState = SynergyUserState.UserState.Unconfirmed;
        }

        /// <summary>
        /// async void, so Unity does not wait for it: the three singleton awaits finish first, and
        /// only then are subscriptions and UI listeners wired up. Until that point, edits and
        /// clicks reach none of the handlers.
        /// </summary>
        private async void Start()
        {
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);

            // The keyboard state is fetched only on VR, so _vrKeyboardState stays null elsewhere
            // and its callers use null-conditional access.
            if (_platformState.IsVR)
                _vrKeyboardState = await SynergyStateManager.GetSingletonAsync<VrKeyboardState>(this);
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);

            SynergyStateManager.Subscribe<LoginPanelController>(this, OnUserLoginNameChange, _userState.UserLoginName);
            SynergyStateManager.Subscribe<LoginPanelController>(this, OnAutoLoginChanged, _userState.UserWillAutoLogin);
            SynergyStateManager.Subscribe<LoginPanelController>(this, OnStateChanged, _userState.UserLoginState);
            SynergyStateManager.Subscribe<LoginPanelController>(this, OnLoginErrorStateChanged, _userState.LatestLoginError);

            _loginButton.onClick.AddListener(RequestLogin);
            _continueButton.onClick.AddListener(() => RequestUserLoginFlowType());
            _continueArrowButton.onClick.AddListener(() => RequestUserLoginFlowType());
            _forgotPasswordButton.onClick.AddListener(ForgotPassword);
            _bookADemoButton.onClick.AddListener(MakeSupportTicket);

            _stayLoginToggle.onValueChanged.AddListener(RequestStayLogin);
            _showPasswordToggle.onValueChanged.AddListener(SetPasswordVisible);

            // On iOS the fields' onSubmit events are not hooked, so there the lookup and login
            // start only from the buttons.
            if (!_platformState.IsIOS)
            {
                _nameField.onSubmit.AddListener(_ => OnUsernameSubmit());
                _passwordField.onSubmit.AddListener(_ => RequestLogin());
            }

            _nameField.onSelect.AddListener(OnNameFieldSelected);
            _passwordField.onSelect.AddListener(OnPasswordFieldSelected);

            _nameField.onValueChanged.AddListener(UsernameFieldChange);
            _passwordField.onValueChanged.AddListener(UserPasswordFieldChange);

            // Unsubscribed in OnDestroy; single sign-on results are routed to OnSsoResult from
            // here.
            SsoController.Instance.OnResult += OnSsoResult;
        }

        /// <summary>
        /// Each time the panel is shown, any in-flight lookup flag and previous result are dropped.
        /// The layout is snapped without animation, and the name field is focused at the end of the
        /// next frame with the caret moved to the end.
        /// </summary>
        private void OnEnable()
        {
            _isRequestingUserLoginFlowType = false;
            ClearUserLoginFlowResult();

            UpdateUiState(false);
            StartCoroutine(CoroutineRunner.RunAtEndOfNextFrame(() =>
            {
                _nameField.ActivateInputField();
                _nameField.MoveToEndOfLine(false, false);
            }));
        }

        /// <summary>
        /// Guards against overlapping server lookups. While true, the name field, Login and
        /// Continue are disabled and the spinner replaces the arrow.
        /// </summary>
        private bool _isRequestingUserLoginFlowType;

        enum PasswordTargetState
        {
            Undefined,
            Visible,
            Invisible,
        }

        /// <summary>
        /// Remembers which way the password group is heading. Repeated animated calls with the same
        /// target, such as one per keystroke, therefore do not restart the fade. It starts as
        /// Undefined so the first call always applies.
        /// </summary>
        private PasswordTargetState _passwordTargetState;
        private Sequence _passwordAlphaTween;

        /// <summary>
        /// Derives all control states from the flag and the flow result. With type Unknown and no
        /// request, Continue and the arrow show and the password group hides. With IdentityServer,
        /// Login shows and the password group shows, and Forgot password is usable unless
        /// IsEditLocked. With Sso, Login, Continue and the password group are all hidden.
        /// </summary>
        private void UpdateUiState(bool animate = true)
        {
            _nameField.interactable = !_isRequestingUserLoginFlowType;

            _loginButton.interactable = !_isRequestingUserLoginFlowType &&
                                        _userLoginFlowTypeResult.UserLoginType != SynergyUserState.UserLoginType.Sso;
            _loginButton.gameObject.SetActive(_userLoginFlowTypeResult.UserLoginType ==
                                              SynergyUserState.UserLoginType.IdentityServer);

            _continueButton.interactable =
                !_isRequestingUserLoginFlowType && _userLoginFlowTypeResult.UserLoginType ==
                SynergyUserState.UserLoginType.Unknown;
            _continueButton.gameObject.SetActive(_userLoginFlowTypeResult.UserLoginType ==
                                                 SynergyUserState.UserLoginType.Unknown);
            _usernameSpinner.SetActive(_isRequestingUserLoginFlowType);
            _continueArrowButton.gameObject.SetActive(_userLoginFlowTypeResult.UserLoginType ==
                                                      SynergyUserState.UserLoginType.Unknown &&
                                                      !_isRequestingUserLoginFlowType);

            bool passwordEnabled = !_isRequestingUserLoginFlowType
                                   && _userLoginFlowTypeResult.UserLoginType ==
                                   SynergyUserState.UserLoginType.IdentityServer;
            bool forgotPasswordEnabled = passwordEnabled && !_userLoginFlowTypeResult.IsEditLocked;

            // Any state that does not allow password entry wipes the typed password, including
            // while a lookup is running.
            if (!passwordEnabled)
            {
                _passwordField.text = "";
            }

            _passwordField.interactable = passwordEnabled;
            _showPasswordToggle.interactable = passwordEnabled;
            _forgotPasswordButton.interactable = forgotPasswordEnabled;

            float targetAlpha = passwordEnabled ? 1f : 0f;
            PasswordTargetState wantedTargetPasswordState =
                passwordEnabled ? PasswordTargetState.Visible : PasswordTargetState.Invisible;

            // Non-animated path: kills any running fade and sets activity, alpha and the layout
            // height at once. OnEnable uses this so the panel opens in its final layout.
            if (!animate)
            {
                _passwordTargetState = wantedTargetPasswordState;
                _passwordAlphaTween?.Kill();
                _passwordAlphaTween = null;
                _passwordCanvasGroup.gameObject.SetActive(passwordEnabled);
                _forgotPasswordButton.gameObject.SetActive(forgotPasswordEnabled);
                _passwordCanvasGroup.alpha = targetAlpha;
                _forgotPasswordCanvasGroup.alpha = targetAlpha;
                _autoFitLoginInputFieldsGroupHeight.QuickLayout();
            }
            else if (_passwordTargetState != wantedTargetPasswordState)
            {
                _passwordTargetState = wantedTargetPasswordState;

                _passwordAlphaTween?.Kill();

                // A 0.3 second fade of both canvas groups together toward 1 or 0.
                _passwordAlphaTween = DOTween.Sequence()
                    .Append(DOTween.To(() => _passwordCanvasGroup.alpha,
                            alpha =>
                            {
                                _passwordCanvasGroup.alpha = alpha;
                                _forgotPasswordCanvasGroup.alpha = alpha;
                            }, targetAlpha, .3f))
                    .Play()
                    .OnPlay(() =>
                    {
                        if (wantedTargetPasswordState == PasswordTargetState.Visible)
                        {
                            _passwordCanvasGroup.gameObject.SetActive(true);
                            _forgotPasswordButton.gameObject.SetActive(forgotPasswordEnabled);
                        }
                    })
                    .OnComplete(() =>
                    {
                        _passwordCanvasGroup.gameObject.SetActive(passwordEnabled);
                        _forgotPasswordButton.gameObject.SetActive(forgotPasswordEnabled);
                        _passwordAlphaTween = null;
                    });
            }
        }

        private void OnNameFieldSelected(string input)
        {
            SetVrKeyboardUserStateInputField(_nameField);
        }

        private void OnPasswordFieldSelected(string input)
        {
            SetVrKeyboardUserStateInputField(_passwordField);
        }

        /// <summary>
        /// Does nothing when the platform state is loaded and is not VR. Otherwise it builds a new
        /// keyboard user state for the selected field, with this panel as its callback handler,
        /// publishes it and gives it the keyboard focus. SetInput and Submit then act on whichever
        /// field was bound last.
        /// </summary>
        private void SetVrKeyboardUserStateInputField(TMP_InputField inputField)
        {
            if (_platformState != null && !_platformState.IsVR)
                return;
            inputField.ActivateInputField();

            var vrKeyboardBehaviour = new KeyboardBehaviour()
            {
                InputField = inputField, CloseKeyboardOnSubmit = false, OpenWithShiftEnabled = false
            };


            _vrKeyboardUserState = null;
            _vrKeyboardUserState = new VRKeyboardUserState();
            _vrKeyboardUserState.CallbackHandler = this;
            _vrKeyboardUserState.Publish();
            _vrKeyboardUserState.Behaviour.Set(vrKeyboardBehaviour);
            _vrKeyboardState.CurrentFocus.Set(_vrKeyboardUserState);
        }

        /// <summary>
        /// Every edit pushes the name into the shared user state and discards the earlier lookup
        /// result. The password step must then be reached again through Continue, and the panel
        /// falls back to the Continue layout.
        /// </summary>
        private void UsernameFieldChange(string userLoginName)
        {
            _userState.CallbackHandler.UserSetUserLoginName(userLoginName);
            ClearUserLoginFlowResult();
            UpdateUiState();
        }

        /// <summary>
        /// Only whether a password exists is shared with the user state, not its text.
        /// </summary>
        private void UserPasswordFieldChange(string userPassword)
        {
            var passwordGiven = !string.IsNullOrEmpty(userPassword);
            _userState.CallbackHandler.UserSetPasswordGiven(passwordGiven);
        }

        /// <summary>
        /// Reads the toggle itself rather than the argument; both carry the same value when the
        /// toggle raised the event.
        /// </summary>
        private void RequestStayLogin(bool arg0)
        {
            _userState.CallbackHandler.RequestStayLogin(_stayLoginToggle.isOn);
        }

        /// <summary>
        /// Reacts to the shared login state. LoggedOut tears down web views and browser data.
        /// Progress, failure-continue and cancel states release VR keyboard focus and clear the
        /// password. ReLoginInProgress restarts the flow lookup. The forgot-password outcomes show
        /// a result popup.
        /// </summary>
        private void OnStateChanged()
        {
            switch (_userState.UserLoginState.Value)
            {
                case SynergyUserState.LoginState.LoggedOut:
                    ClearBrowserData();
                    break;

                case SynergyUserState.LoginState.LoginInProgress:
                case SynergyUserState.LoginState.SsoLoginInProgress:
                case SynergyUserState.LoginState.RenewInProgress:
                case SynergyUserState.LoginState.FailedButContinue:
                case SynergyUserState.LoginState.OperationCancelled:
                    _vrKeyboardState?.CallbackHandler?.ReleaseFocus();
                    _passwordField.text = "";
                    break;

                case SynergyUserState.LoginState.ReLoginInProgress:
                {
                    // Mirrors whether a refresh token is stored without firing RequestStayLogin,
                    // then looks up the flow for the name already in the field.
                    _stayLoginToggle.SetIsOnWithoutNotify(
                        !string.IsNullOrEmpty(LoginHolder.GetRefreshToken()));
                    RequestUserLoginFlowType();
                    break;
                }
                case SynergyUserState.LoginState.ResetPasswordInProgress:
                    break;

                case SynergyUserState.LoginState.ShowForgotPasswordSuccess:
                case SynergyUserState.LoginState.ShowForgotPasswordError:
                    _passwordField.text = "";
                    ShowForgotPasswordResult(_userState.UserLoginState.Value == SynergyUserState.LoginState.ShowForgotPasswordSuccess);
                    break;

                default:
                    _passwordField.text = "";
                    break;
            }
        }

        /// <summary>
        /// Contains no await, so it runs to completion on the calling frame. Each of the two stages
        /// logs its own exceptions, so a failed web view destroy does not stop the later stages,
        /// and a failed data clear does not escape.
        /// </summary>
        private async Task ClearBrowserData()
        {
            try
            {
                Debug.Log("Destroying all webview prefabs");
                // Destroy all web view prefabs if they exist. For example the private policy browser may not always be destroyed automatically.
                var webViewPrefabs = FindObjectsOfType<Vuplex.WebView.BaseWebViewPrefab>();
                foreach (var webViewPrefab in webViewPrefabs)
                {
                    webViewPrefab.Destroy();
                }

                try
                {
                    Debug.Log("Clearing browser data");

                    Vuplex.WebView.Web.ClearAllData();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Ignores the None error. Any other error clears the password and field focus. An Sso
        /// result is dropped so the user returns to the Continue step, while an IdentityServer
        /// result is kept so the password can be retried. An expired refresh token additionally
        /// logs the user out.
        /// </summary>
        private void OnLoginErrorStateChanged()
        {
            if (_userState.LatestLoginError.Value == SynergyUserState.LoginError.None)
                return;

            _passwordField.text = "";
            DeselectInputFields();

            if (_userLoginFlowTypeResult.UserLoginType == SynergyUserState.UserLoginType.Sso)
            {
                ClearUserLoginFlowResult();
            }

            UpdateUiState();

            if (_userState.LatestLoginError.Value == SynergyUserState.LoginError.RefreshTokenExpired)
            {
                Debug.Log("Refresh token expired. Logging out.");
                _userState.CallbackHandler?.UserLogout();
            }
        }

        /// <summary>
        /// Restarts rather than stacks the deferred release, so at most one pending deselect
        /// coroutine exists.
        /// </summary>
        private void DeselectInputFields()
        {
            if (_deselectInputFieldsCoroutine != null)
            {
                StopCoroutine(_deselectInputFieldsCoroutine);
                _deselectInputFieldsCoroutine = null;
            }

            _deselectInputFieldsCoroutine = StartCoroutine(WaitAndDeactivateInputFields());
        }

        /// <summary>
        /// Waits one frame before releasing keyboard focus on both fields and clearing the event
        /// system selection.
        /// </summary>
        private IEnumerator WaitAndDeactivateInputFields()
        {
            yield return null;

            CommonSetupScript.StaticReference.KeyboardManager?.ReleaseFocus(_nameField, true);
            CommonSetupScript.StaticReference.KeyboardManager?.ReleaseFocus(_passwordField, true);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }

        private void OnUserLoginNameChange()
        {
            _nameField.text = _userState.UserLoginName;
        }

        private void OnAutoLoginChanged()
        {
            _stayLoginToggle.SetIsOnWithoutNotify(_userState.UserWillAutoLogin.Value);
        }

        private async Task OnUsernameSubmit()
        {
            Debug.Log("Username submitted");
            await RequestUserLoginFlowType();
        }

        /// <summary>
        /// The field is deselected and the name read before the guard, so a second call during a
        /// lookup only loses focus. Outcomes: a Registered IdentityServer user with a plausible
        /// email gets the password field focused, and an implausible email clears the result back
        /// to Continue. A Registered Sso user opens the browser. An Unconfirmed user gets a popup
        /// and a cleared result. NotFound, an unknown type or any exception ends in the error
        /// popup.
        /// </summary>
        private async Task RequestUserLoginFlowType()
        {
            DeselectInputFields();

            var username = _nameField.text;
            if (_isRequestingUserLoginFlowType)
            {
                return;
            }

            _isRequestingUserLoginFlowType = true;
            ClearUserLoginFlowResult();
            UpdateUiState();

            try
            {
                _userLoginFlowTypeResult = await RequestUserLoginFlowTypeFromServer(username);

                if (_userLoginFlowTypeResult.UserState == SynergyUserState.UserState.Registered)
                {
                    switch (_userLoginFlowTypeResult.UserLoginType)
                    {
                        case SynergyUserState.UserLoginType.IdentityServer:
                            if (SampleValidEmail(username))
                                EnablePasswordLogin();
                            else
                                ClearUserLoginFlowResult();

                            break;
                        case SynergyUserState.UserLoginType.Sso:
                            EnableEntraLogin(username);
                            break;
                        default:
                            throw new Exception("Unknown user login type");
                    }
                }
                else if (_userLoginFlowTypeResult.UserState == SynergyUserState.UserState.Unconfirmed)
                {
                    OnUnconfirmedUserLogin(_userLoginFlowTypeResult.UserLoginType);
                    ClearUserLoginFlowResult();
                }
                else
                {
                    throw new Exception("Unknown user login type");
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                OnUserLoginFlowTypeError();
            }

            // Runs after both success and handled failure, so the guard is always released and the
            // layout refreshed.
            _isRequestingUserLoginFlowType = false;
            UpdateUiState();

            // Big hack here. It was simpler to allow request task to be canceled rather than complicating the UI and set state retrieval flow.
            if (_userState.UserLoginState.Value == SynergyUserState.LoginState.ReLoginInProgress &&
                _userLoginFlowTypeResult.UserLoginType == SynergyUserState.UserLoginType.IdentityServer)
            {
                Debug.LogError(
                    "We somehow ended up in ReLoginInProgress state while user login flow type was IdentityServer. This should not happen. Logging out.");
                _userState.UserLoginState.Set(SynergyUserState.LoginState.LoggedOut);
            }
        }

        /// <summary>
        /// Deferred to the end of the next frame so the field is focused after UpdateUiState has
        /// made it active and interactable.
        /// </summary>
        private void EnablePasswordLogin()
        {
            StartCoroutine(CoroutineRunner.RunAtEndOfNextFrame(() => { _passwordField.ActivateInputField(); }));
        }

        /// <summary>
        /// Disables the name field while the external browser is open. OnSsoResult re-enables it
        /// for every outcome.
        /// </summary>
        private void EnableEntraLogin(string username)
        {
            _nameField.enabled = false;

            _vrKeyboardState?.CallbackHandler?.ReleaseFocus();

            SsoController.Instance.ShowBrowser(SsoController.SsoProviderType.Entra, username);

            new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent("SsoLoginInitiated", new Dictionary<string, object>());
        }

        private async Task<UserLoginFlowTypeResult> RequestUserLoginFlowTypeFromServer(string username)
        {
            var storageManager = CommonSetupScript.StaticReference.ContentSystemManager.StorageManager;

            // Both the client and the request are disposed when the method returns, on every path.
            using var httpClient = BelvoTo.InternalBackend.SXRHTTP.NewHttpClient();
            using var requestMessage = new System.Net.Http.HttpRequestMessage(
                System.Net.Http.HttpMethod.Get,
                storageManager.GetFullEndpointURL()
                + "/" + RequestUserLoginFlowTypeEndpoint
                + $"?email={System.Web.HttpUtility.UrlEncode(username)}");

            var response = await httpClient.SendAsync(requestMessage);

            var messageString = await BelvoTo.InternalBackend.USBackendTools.UnpackResponseString(response);
            Debug.Log("User login flow type: " + messageString);

            if (messageString == "ENTRAID_UNCONFIRMED")
            {
                return new UserLoginFlowTypeResult()
                {
                    UserLoginType = SynergyUserState.UserLoginType.Sso,
                    UserState = SynergyUserState.UserState.Unconfirmed
                };
            }

            if (messageString == "IDSRV_UNCONFIRMED")
            {
                return new UserLoginFlowTypeResult()
                {
                    UserLoginType = SynergyUserState.UserLoginType.IdentityServer,
                    UserState = SynergyUserState.UserState.Unconfirmed
                };
            }

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                Debug.LogError(
                    $"Unknown user login flow type. HTTP status code: {response.StatusCode}. Message: {messageString}");

                return new UserLoginFlowTypeResult()
                {
                    UserLoginType = SynergyUserState.UserLoginType.Unknown,
                    UserState = SynergyUserState.UserState.NotFound
                };
            }

            if (messageString == "ENTRAID")
            {
                return new UserLoginFlowTypeResult()
                {
                    UserLoginType = SynergyUserState.UserLoginType.Sso,
                    UserState = SynergyUserState.UserState.Registered
                };
            }

            if (messageString == "IDSRV")
            {
                return new UserLoginFlowTypeResult()
                {
                    UserLoginType = SynergyUserState.UserLoginType.IdentityServer,
                    UserState = SynergyUserState.UserState.Registered
                };
            }

            if (messageString == "IDSRV_EDITLOCKED")
            {
                return new UserLoginFlowTypeResult()
                {
                    UserLoginType = SynergyUserState.UserLoginType.IdentityServer,
                    UserState = SynergyUserState.UserState.Registered,
                    IsEditLocked = true
                };
            }

            Debug.LogError($"Unknown user login flow type. Response message: {messageString}");
            Debug.Log("Reverting to identity server user");
            return new UserLoginFlowTypeResult()
            {
                UserLoginType = SynergyUserState.UserLoginType.IdentityServer,
                UserState = SynergyUserState.UserState.Registered
            };
        }

        /// <summary>
        /// Re-enables the name field in case a browser login had disabled it, shows a connection
        /// error popup and returns to the Continue layout.
        /// </summary>
        private void OnUserLoginFlowTypeError()
        {
            _nameField.enabled = true;

            var popupManager = MonoSingleton<PopupManager>.Instance;
            popupManager.CallRequestPopup(new RequestPopupSettings()
            {
                Header = "Login error",
                Message = "An error occurred while logging in. Please check your internet connection and try again.",
                MessageType = PopupManager.MessageType.Critical,
                Buttons = new List<PopupButton>()
                {
                    new PopupButton("Ok")
                }
            });
            ClearUserLoginFlowResult();
            UpdateUiState();
        }

        /// <summary>
        /// The flow type only selects which analytics event is raised; the popup and the reset are
        /// the same for both.
        /// </summary>
        private void OnUnconfirmedUserLogin(SynergyUserState.UserLoginType userLoginType)
        {
            var popupManager = MonoSingleton<PopupManager>.Instance;
            popupManager.CallRequestPopup(new RequestPopupSettings()
            {
                Header = "Login error",
                Message = "Email account has not been confirmed. Check your email or contact your administrator.",
                MessageType = PopupManager.MessageType.Critical,
                Buttons = new List<PopupButton>()
                {
                    new PopupButton("Ok")
                }
            });
            ClearUserLoginFlowResult();
            UpdateUiState();

            if (userLoginType == SynergyUserState.UserLoginType.Sso)
            {
                new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent("SsoLoginUnconfirmedUser", new Dictionary<string, object>());
            }
            else
            {
                new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent("IdentityServerLoginUnconfirmedUser",
                    new Dictionary<string, object>());
            }
        }

        /// <summary>
        /// Cancel and Error both restore the Continue layout and return without logging in. Cancel
        /// during a re-login also logs the user out, so the state does not stay in
        /// ReLoginInProgress. Any other result is passed on to RequestLogin with its record.
        /// </summary>
        private void OnSsoResult((SsoController.SsoLoginResultType Event, SsoController.SsoLoginRecord Record) result)
        {
            _nameField.enabled = true;

            if (result.Event == SsoController.SsoLoginResultType.Cancelled)
            {
                ClearUserLoginFlowResult();
                UpdateUiState();
                new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent("SsoLoginCancelled", new Dictionary<string, object>());

                // If the user is currently in the process of logging in, we need to reset the state back to LoggedOut after cancelling.
                if (_userState.UserLoginState.Value == SynergyUserState.LoginState.ReLoginInProgress)
                {
                    _userState.CallbackHandler?.UserLogout();
                }

                return;
            }

            else if (result.Event == SsoController.SsoLoginResultType.Error)
            {
                var popupManager = MonoSingleton<PopupManager>.Instance;
                popupManager.CallRequestPopup(new RequestPopupSettings()
                {
                    Header = "Login error",
                    Message = "Error fetching user info. Please try again later.",
                    MessageType = PopupManager.MessageType.Critical,
                    Buttons = new List<PopupButton>()
                    {
                        new PopupButton("Ok")
                    }
                });
                ClearUserLoginFlowResult();
                UpdateUiState();

                new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent("SsoLoginError", new Dictionary<string, object>());
                return;
            }

            RequestLogin(result.Record);
        }

        private void RequestLogin()
        {
            RequestLogin(null);
        }

        /// <summary>
        /// Branches on the stored flow type. IdentityServer sends name, password, stay-logged-in
        /// and the edit-lock flag after masking the password again. Sso reads the code and
        /// challenge from the record, so that branch needs the non-null record OnSsoResult
        /// supplies. With any other type, nothing is sent.
        /// </summary>
        private void RequestLogin(SsoController.SsoLoginRecord ssoLoginRecord)
        {
            DeselectInputFields();
            if (_userLoginFlowTypeResult.UserLoginType == SynergyUserState.UserLoginType.IdentityServer)
            {
                Debug.Log("Identity Server login requested");

                // Masks the field without reactivating it, then unticks the toggle so it matches
                // the masked field.
                SetPasswordVisible(false, false);
                _showPasswordToggle.isOn = false;
                _userState?.CallbackHandler?.IdentityServerLogin(
                    new SynergyUserState.UsernamePasswordLoginInfo()
                    {
                        Username = _nameField.text, Password = _passwordField.text, StayLoggedIn = _stayLoginToggle.isOn,
                        IsEditLocked = _userLoginFlowTypeResult.IsEditLocked
                    });
            }
            else if (_userLoginFlowTypeResult.UserLoginType == SynergyUserState.UserLoginType.Sso)
            {
                Debug.Log("Entra ID login requested");
                _userState?.CallbackHandler?.EntraIdLogin(
                    new SynergyUserState.EntraIdLoginInfo()
                    {
                        Username = _nameField.text,
                        Code = ssoLoginRecord.Code,
                        Verifier = ssoLoginRecord.OathChallenge.Item2,
                        StayLoggedIn = _stayLoginToggle.isOn
                    });
            }
        }

        private void ForgotPassword()
        {
            Debug.Log("User requesting password - Forgot password");
            _userState?.CallbackHandler?.UserForgotPassword(_nameField.text);
        }

        /// <summary>
        /// The outcome of a password reset request is shown over the prompt; its Ok gives the
        /// prompt back, so the user can log in.
        /// </summary>
        private void ShowForgotPasswordResult(bool sent)
        {
            // Closes a previously tracked popup so this result replaces it rather than stacking on
            // it.
            CloseActivePopup();
            _activePopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings()
            {
                Header = sent ? "Check your email" : "Password not reset",
                Message = sent ? "An email to reset your password has been sent to " + _nameField.text + "." : "The password could not be reset. Please try again later.",
                MessageType = sent ? PopupManager.MessageType.NeutralConfirmation : PopupManager.MessageType.Critical,
                Buttons = new List<PopupButton>()
                {
                    new PopupButton("Ok", () => _userState.UserLoginState.Set(SynergyUserState.LoginState.PromptForUsernameAndPassword))
                }
            });
        }

        private void SetPasswordVisible(bool visible)
        {
            SetPasswordVisible(visible, true);
        }

        /// <summary>
        /// ForceLabelUpdate redraws the existing text in the new masked or plain form. Reactivating
        /// only an already-focused field keeps the caret and input active without stealing focus
        /// from elsewhere.
        /// </summary>
        private void SetPasswordVisible(bool visible, bool activateField)
        {
            _passwordField.contentType = visible
                ? TMP_InputField.ContentType.Standard
                : TMP_InputField.ContentType.Password;
            _passwordField.ForceLabelUpdate();

            if (activateField && _passwordField.isFocused)
            {
                _passwordField.ActivateInputField();
            }
        }

        /// <summary>
        /// Acts only in LoggedOut, LoginFailed, AwaitingCredentials or SessionExpired. A null user
        /// state also returns, since the pattern then does not match. Desktop, macOS, visionOS and
        /// iOS get a popup that leaves for the browser, and other platforms switch the shared state
        /// to AwaitingSupportForm instead.
        /// </summary>
        private void MakeSupportTicket()
        {
            if (_userState?.UserLoginState?.Value is not(SynergyUserState.LoginState.LoggedOut
                or SynergyUserState.LoginState.LoginFailed or SynergyUserState.LoginState.AwaitingCredentials
                or SynergyUserState.LoginState.SessionExpired))
                return;

            if (_platformState != null &&
                (_platformState.IsPC || _platformState.IsMac || _platformState.IsVisionOS || _platformState.IsIOS))
            {
                OpenUrl("Need support?", "Open browser", BookADemoURL);
            }
            else
            {
                _userState?.UserLoginState?.Set(SynergyUserState.LoginState.AwaitingSupportForm);
            }
        }

        /// <summary>
        /// Drops every state subscription made in Start for this instance, and its single sign-on
        /// result handler.
        /// </summary>
        private void OnDestroy()
        {
            SynergyStateManager.ClearAllSubscriptions<LoginPanelController>(this);
            if (SsoController.SafeInstance != null)
                SsoController.SafeInstance.OnResult -= OnSsoResult;
        }

        private void OnInputUpdated(TMP_InputField inputField, string newInput)
        {
            inputField.text = newInput;
        }

        /// <summary>
        /// The Cancel button closes whichever popup is tracked when it is pressed; the other button
        /// opens the URL and leaves closing to the popup itself.
        /// </summary>
        private void OpenUrl(string header, string btn, string url)
        {
            CloseActivePopup();
            var message = "This action will leave the application and open a browser window. \n\n" + url;
            List<PopupButton> buttons = new()
            {
                new("Cancel",
                    () =>
                    {
                        if (_activePopup != null)
                        {
                            _activePopup.ClosePopup();
                        }
                    }),
                new(btn,
                    () => { Application.OpenURL(url); })
            };

            _activePopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(
                new RequestPopupSettings()
                {
                    Header = header,
                    Message = message,
                    MessageType = PopupManager.MessageType.NeutralConfirmation,
                    Buttons = buttons
                });
        }

        /// <summary>
        /// Validates an email address.
        /// </summary>
        /// <param name="email">String of an email address.</param>
        /// <returns>True if successful sample, false if not.</returns>
        private bool SampleValidEmail(string email)
        {
            bool isValid = !string.IsNullOrWhiteSpace(email);

            if (email != null)
            {
                string trimmed = email.Trim();

                int atIndex = trimmed.IndexOf('@');
                if (atIndex <= 0 || atIndex != trimmed.LastIndexOf('@'))
                    isValid = false;

                // With no @, atIndex is -1, so this takes the whole string; the result is already
                // false at that point.
                string domain = trimmed.Substring(atIndex + 1);
                if (string.IsNullOrWhiteSpace(domain) || !domain.Contains('.'))
                    isValid = false;
            }

            // Every failed check shows the same popup, so callers only need to act on the returned
            // value.
            if (!isValid)
            {
                MonoSingleton<PopupManager>.Instance.CallRequestPopup(
                    new RequestPopupSettings()
                    {
                        Header = "Invalid email",
                        Message = "Please enter a valid email address",
                        MessageType = PopupManager.MessageType.Critical,
                        Buttons = new List<PopupButton>()
                        {
                            new PopupButton("Ok")
                        }
                    });
            }

            return isValid;
        }

        private void CloseActivePopup()
        {
            if (_activePopup != null)
                _activePopup.ClosePopup();
        }

        /// <summary>
        /// The VR keyboard delivers the full text, which replaces the bound field's content;
        /// nothing happens before a field has been selected.
        /// </summary>
        public void SetInput(string text)
        {
            if (_vrKeyboardUserState?.Behaviour?.Value?.InputField != null)
                OnInputUpdated(_vrKeyboardUserState.Behaviour.Value.InputField, text);
        }

        public void CharInvoked(char character)
        {
        }

        public void BackSpace()
        {
        }

        /// <summary>
        /// With a password flow active, submitting from the name field moves to the password field,
        /// and submitting from the password field logs in. In every other case, including another
        /// focused field, the submit runs the email lookup, which the request guard ignores while
        /// one is already running.
        /// </summary>
        public void Submit()
        {
            if (_userLoginFlowTypeResult.UserLoginType == SynergyUserState.UserLoginType.IdentityServer)
            {
                if (_vrKeyboardUserState?.Behaviour?.Value?.InputField == _nameField)
                {
                    _passwordField.ActivateInputField();
                    return;
                }

                if (_vrKeyboardUserState?.Behaviour?.Value?.InputField == _passwordField)
                {
                    RequestLogin();
                    return;
                }
            }

            _ = OnUsernameSubmit();
        }

        /// <summary>
        /// Replaces rather than mutates the result, so a lookup that is awaiting its reply assigns
        /// its own object afterwards without sharing state with this reset.
        /// </summary>
        private void ClearUserLoginFlowResult()
        {
            _userLoginFlowTypeResult = new();
        }
    }
}
