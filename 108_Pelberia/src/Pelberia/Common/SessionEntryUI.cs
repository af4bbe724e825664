/*
 * Shows one session row with title, creator and player count. A click either joins directly or
 * first opens a password prompt. The static _currentInputFocus lets only one row's prompt be open
 * at a time, because clicking a row first closes the previous row's prompt. A typed password is
 * checked locally against the room's stored value through HashGenerator. JoinSession then hands
 * off to the session state's callback handler, showing a loading overlay until the callback runs.
 * OnDisable closes the prompt, releases the hover script and hides the overlay.
 */
using System;
using System.Collections;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem.GenericBrowser;
using TorvoLia.UnityUtil;

namespace Pelberia.Common
{
    public class SessionEntryUI : BaseEntryUI
    {
        [Header("Session Basics")]
        [SerializeField] private TMP_Text _sessionName = default;
        [SerializeField] private TMP_Text _creatorName = default;
        [SerializeField] private TMP_Text _playerAmount = default;
        [SerializeField] private Button _startSessionBtn = default;
        [SerializeField] private GameObject _loadingOverlay = default;
        [SerializeField] private GameObject _hoverOverlay;
        [Header("Password")]
        [SerializeField] private Animator _passwordAnimator = default;
        [SerializeField] private Button _passwordSubmitBtn = default;
        [SerializeField] private TMP_InputField _passwordInputField = default;
        [SerializeField] private GameObject _passwordProtectedUI = default;
        [SerializeField] private GameObject _openSessionUI = default;
        [SerializeField] private GameObject _passwordSessionUI = default;
        
        private bool _passwordProtected = false;
        private SessionDataEntry _dataEntry;
        /// <summary>
        /// Fetched in Start, so JoinSession depends on Start having run.
        /// </summary>
        private Synergy.SynergyAppState.SynergySessionState _sessionState;
        /// <summary>
        /// Shared by all rows and holds the row whose password prompt was last opened.
        /// </summary>
        private static SessionEntryUI _currentInputFocus;
        private OnHoverElement _hoverScript;
        /// <summary>
        /// Non-null while OpenPasswordUI runs. SetPasswordUI checks it so a second coroutine is not
        /// started.
        /// </summary>
        private Coroutine _openingPasswordUI = null;

        protected override void Start()
        {
            base.Start();

            _sessionState = Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SynergySessionState>();
            _startSessionBtn.onClick.AddListener(OnSessionClick);
            _passwordInputField.onSubmit.AddListener(SubmitPassword);
            _passwordSubmitBtn.onClick.AddListener(SubmitPassword);
        }

        private void OnDisable()
        {
            ClosePasswordPrompt();
            ReleaseHoverScript();
            SetLoadingOverlay(false);
        }

        /// <summary>
        /// Does nothing when no hover script is held, so the repeated calls from
        /// ClosePasswordPrompt and JoinSession have no further effect.
        /// </summary>
        private void ReleaseHoverScript()
        {
            if (_hoverScript != null)
            {
                _hoverScript.OnFocusReleased -= ClosePasswordPrompt;
                _hoverScript.enabled = true;
                _hoverScript = null;
            }
        }

        public void AssignValues(SessionDataEntry data, bool first = true)
        {
            _dataEntry = data;
            // first means a newly assigned entry. With false, only the texts refresh, and the
            // prompt state and the typed text stay as they are.
            if (first)
            {
                _passwordInputField.text = "";
                ClosePasswordPrompt();
                // Any non-empty Password on the room entry makes the session password-protected.
                _passwordProtected = !string.IsNullOrEmpty(_dataEntry.RoomEntry.Password);
                _openSessionUI.SetActive(!_passwordProtected);
                SetPasswordUI(_passwordProtected);
            }
            
            _sessionName.text = _dataEntry.Title;
            _creatorName.text = _dataEntry.Creator;
            _playerAmount.text = $"{_dataEntry.RoomEntry.CurrentPlayers}";
        }

        private void SetPasswordUI(bool on)
        {
            if (on)
            {
                if (_openingPasswordUI == null)
                {
                    _openingPasswordUI = StartCoroutine(OpenPasswordUI());
                }
            }
            else
            {
                // Stopping during the two-frame wait skips the delayed activation and focus. The
                // handle is cleared either way.
                if (_openingPasswordUI != null)
                {
                    StopCoroutine(_openingPasswordUI);
                }

                _openingPasswordUI = null;
                _passwordSessionUI.SetActive(false);
            }
        }

        /// <summary>
        /// The panel is set active, then again two frames later, and only then is the input field
        /// focused. Clearing the handle at the end lets a later SetPasswordUI(true) start a new
        /// run.
        /// </summary>
        private IEnumerator OpenPasswordUI()
        {
            _passwordSessionUI.SetActive(_passwordProtected);
            yield return null;
            yield return null;
            _passwordSessionUI.SetActive(_passwordProtected);
            _passwordInputField.ActivateInputField();
            _openingPasswordUI = null;
        }


        public override void HighlightSearchTerms(string[] searchWords)
        {
            base.HighlightSearchTerms(searchWords);
            HighlightWordsInTMP(_sessionName, searchWords);
            HighlightWordsInTMP(_creatorName, searchWords);
        }

        private void OnSessionClick()
        {
            // Closing the other row's prompt first keeps only one prompt open.
            if (_currentInputFocus != null)
            {
                _currentInputFocus.ClosePasswordPrompt();
            }
            if (_passwordProtected)
            {
                _currentInputFocus = this;
                _passwordProtectedUI.SetActive(true);
                SetPasswordUI(true);
                _hoverScript = _startSessionBtn.GetComponent<OnHoverElement>();
                var platformState = Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.PlatformState>();
                // On iOS, losing hover focus closes the prompt. On other platforms the hover
                // component is disabled while the prompt is open, and ReleaseHoverScript enables
                // it again.
                if (platformState.IsIOS.Value)
                {
                    _hoverScript.OnFocusReleased += ClosePasswordPrompt;
                }
                else if (_hoverScript != null)
                {
                    _hoverScript.enabled = false;
                }
                _hoverOverlay.SetActive(false);
            }
            else
            {
                JoinSession();
            }
            
            // Both analytics events are created on every click, including clicks that only open
            // the password prompt.
            new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent(
                "SessionBrowser",
                new System.Collections.Generic.Dictionary<string, object>()
                {
                    { "Action", "JoinSession" }
                });
            new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent(
                "SessionJoined",
                new System.Collections.Generic.Dictionary<string, object>() { });
        }

        private void ClosePasswordPrompt()
        {
            // The static focus is cleared only if this row owns it, so closing another row's
            // prompt does not drop the current owner.
            if (_currentInputFocus == this)
            {
                _currentInputFocus = null;
            }

            ReleaseHoverScript();
            _passwordProtectedUI.SetActive(false);
        }
        
        private void SetLoadingOverlay(bool active)
        {
            if(_loadingOverlay != null)
                _loadingOverlay.SetActive(active);
        }

        /// <summary>
        /// Matches onSubmit's string signature. The argument is ignored and the field text is read
        /// instead.
        /// </summary>
        private void SubmitPassword(string arg0)
        {
            SubmitPassword();
        }
        private void SubmitPassword()
        {
            if (HashGenerator.VerifyPassword(_passwordInputField.text, _dataEntry.RoomEntry.Password))
            {
                JoinSession();
            }
            else
            {
                // On a wrong password the field is cleared, the "pwtrigger" animation plays, and
                // the field is focused again for another attempt.
                _passwordInputField.text = "";
                _passwordAnimator.SetTrigger("pwtrigger");
                _passwordInputField.ActivateInputField();
            }
        }

        private void JoinSession()
        {
            ClosePasswordPrompt();
            ReleaseHoverScript();
            
            SetLoadingOverlay(true);
            var r = _dataEntry.RoomEntry;
            // Passes the input field text as the password. For an open room this is the text
            // cleared on first assignment. The overlay is hidden only when the handler invokes the
            // callback, or by OnDisable.
            _sessionState.CallbackHandler.JoinLiveContentSpaceSession(r.Name, r.MaxPlayers, r.CurrentPlayers, r.Refreshed, _passwordInputField.text, r.LobbyProperties, () => 
            { 
                SetLoadingOverlay(false);
            } );
        }
    }
}
