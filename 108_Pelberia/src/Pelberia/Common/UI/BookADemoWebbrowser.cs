/*
 * Shows a fixed support page in the shared custom web browser, with an optional error page and
 * retry button, and marks the user as not logged in when the browser closes. The base class's
 * Start awaits SetupStateHolders before it initializes the browser and loads the page from
 * GetInitialURL, so the user state is fetched before the close button or load events are wired.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;

namespace Pelberia.Common.UI
{
    /// <summary>
    /// A web browser pre-configured to open the Synergy self-service page.
    /// </summary>
    /// <remarks>
    /// Uses <see cref="WebView"/> as browser engine.<br/> 
    /// Browser needs to be a child of <see cref="Canvas"/> in order to work properly.
    /// </remarks>
    public class BookADemoWebbrowser : CreateCustomWebBrowser
    {
        [SerializeField]
        private GameObject _errorPage;
        
        [SerializeField]
        private Button _onRetryErrorPageButton;

        private SynergyUserState _userState;

        protected override async Task SetupStateHolders()
        {
            await base.SetupStateHolders();

            // The retry button is optional, and so is the error page, which is why each error-page
            // call below is null-conditional.
            if (_onRetryErrorPageButton != null)
            {
                _onRetryErrorPageButton.onClick.AddListener(OnRetryErrorPage);    
            }

            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
        }

        private void OnRetryErrorPage()
        {
            // Hiding the error page before reloading lets another failure show it again through
            // OnPageLoadFailed.
            _errorPage?.SetActive(false);
            _webBrowser.WebView.Reload();
        }

        protected override string GetInitialURL()
        {
            _errorPage?.SetActive(false);
            return "https://support.example/kb-tickets/new";
        }

        protected override void OnPageLoadFailed(object sender, LoadFailedEventArgs args)
        {
            base.OnPageLoadFailed(sender, args); 
            // The base forwards only failures whose address matches the last requested one, so
            // failed loads of other addresses never show this page.
            _errorPage?.SetActive(true);
        }

        protected override void OnCloseBrowser()
        {
            // Unlike the base, this override does not destroy the browser; it only hides the error
            // page and sets the login state to NotLoggedIn.
            _errorPage?.SetActive(false);
            SetUserLoginStateToLoggedOut();
        }

        private void SetUserLoginStateToLoggedOut()
        {
            _userState?.UserLoginState?.Set(SynergyUserState.LoginState.NotLoggedIn);
        }
    }
}
