using System;
using System.Collections;
using System.Threading.Tasks;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Common.Multiplayer;
using Vuplex.WebView;

namespace Pelberia.Common.UI
{
    /// <summary>
    /// An abstract web browser 
    /// </summary>
    /// <remarks>
    /// Uses <see cref="WebView"/> as browser engine.<br/> 
    /// Browser needs to be a child of <see cref="Canvas"/> in order to work properly.
    /// </remarks>
    public class CreateCustomWebBrowser : MonoBehaviour, VRKeyboardUserState.ICallbackHandler
    {
        #region SceneReferences

        [Header("Settings")] 
        [SerializeField] 
        private bool _adjustsTransform = true;

        [SerializeField]
        private float _browserDepthOffset = -150f;

        [SerializeField]
        private float _browserVerticalOffset = -180f;
        
        [SerializeField]
        private float _loadingSpinnerTimeoutTimeInSeconds = 25f;
        
        [SerializeField]
        private string _defaultInitialURL = "";
        
        [SerializeField]
        private string _editorUrl = "";
        
        [Header("References")]
        [SerializeField]
        private Button _closeBrowserButton; 
        [SerializeField]
        private GameObject _loadingSpinner; 
        [SerializeField]
        private GameObject _loadingScreen;
        [SerializeField]
        private GameObject _movementControlInfoText;
        
        [Header("Editor Only Settings")]
        [SerializeField]
        private bool _logUrlToConsole;
        [SerializeField]
        private bool _loadEditorUrl;

        protected CanvasWebViewPrefab _webBrowser;

        private WebBrowserMouseWheelScrollHandler _scrollHandler;
        protected PlatformState _platformState;
        private VrKeyboardState _vrKeyboardState;
        private VRKeyboardUserState _vrKeyboardUserState;
        
        private Coroutine _loadingSpinnerTimeoutCoroutine;
        private bool _initialized;

        private string _lastLoadedUrl;

        #endregion

        #region UnityFunctions

        private async void Start()
        {
            if (_loadingScreen != null && !_loadingScreen.activeSelf)
            {
                _loadingScreen.SetActive(true);
            }
            _scrollHandler = GetComponent<WebBrowserMouseWheelScrollHandler>();

            await SetupStateHolders();
            SetMovementControlInfoText();
            await InitializeWebBrowser();
        }

        private void LateUpdate()
        {
            HandleMouseWheelScroll();
        }

        protected virtual void OnDestroy()
        {
            ReleaseVrKeyboardFocus();
            UnregisterCallbacks();
            SynergyStateManager.ClearAllSubscriptions<CreateCustomWebBrowser>(this);
        }

        #endregion
        

        
        private void HandleMouseWheelScroll()
        {
            if (_initialized && _platformState != null)
            {
                if (_platformState.IsPC || _platformState.IsMac)
                {
                    if (_webBrowser.WebView != null)
                    {
                        _webBrowser.WebView.Scroll(new Vector2(0, _scrollHandler.Delta));    
                    }
                } 
            }
        }
        
        protected virtual async Task SetupStateHolders()
        {
            // Find all needed State holders.
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            
            // VR browser needs keyboard to work
            if (_platformState.IsVR && !_platformState.IsVisionOS)
            {
                _vrKeyboardState = await SynergyStateManager.GetSingletonAsync<VrKeyboardState>(this);
            }
        }
        
        /// <summary>
        /// Sets the information text about how to scroll in browser depending on the platform.
        /// WebGL and VR always scroll while in PC you need to hold the right mouse button
        /// from IOS it is the double tap.
        /// </summary>
        private void SetMovementControlInfoText()
        {
            if (_movementControlInfoText == null)
            {
                return;
            }
            // WebView is to be used either on Desktop or on VR, all other platforms are not supported.
            if (_platformState != null)
            {
                _movementControlInfoText.gameObject.SetActive(_platformState.IsPC 
                                                              || _platformState.IsIOS 
                                                              || _platformState.IsMac);    
            }
            else
            {
                _movementControlInfoText.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Override this in derived classes to customize the browser transform
        /// </summary>
        protected virtual async Task OverrideTransform()
        {
            
        }
        
        private async Task InitializeWebBrowser()
        {
            // Init Web browser.
            if (!_initialized)
            {
                if (_webBrowser == null)
                {
                    // Position the object relative to its parent
                    transform.localPosition = new Vector3(0, _browserVerticalOffset, _browserDepthOffset);

                    // Initialize web browser
                    _webBrowser = GetComponentInChildren<CanvasWebViewPrefab>();
                    
                    // Adjust some settings
                    if (_platformState.IsPicoHeadset.Value)
                    {
                        var parent = _webBrowser.transform.parent;
                        var resolution = _webBrowser.Resolution;
                        var dragMode = _webBrowser.DragMode;
                        Destroy(_webBrowser.gameObject);

                        var options = new WebViewOptions
                        {
                            preferredPlugins = new WebPluginType[]
                            {
                                #if UNITY_ANDROID
                                WebPluginType.Android
                                #elif UNITY_IOS
                                WebPluginType.iOS
                                #endif
                                
                            }
                        };
                        _webBrowser = CanvasWebViewPrefab.Instantiate(options);
                        _webBrowser.transform.SetParent(parent);
                        
                        if (_webBrowser.transform is RectTransform rect && _adjustsTransform)
                        {
                            rect.anchoredPosition3D = Vector3.zero;
                            rect.offsetMin = Vector2.zero;    
                            rect.offsetMax = Vector2.zero;
                        }
                        
                        _webBrowser.transform.localScale = Vector3.one;
                        _webBrowser.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        _webBrowser.NativeOnScreenKeyboardEnabled = false;
                        _webBrowser.Resolution = resolution;
                        _webBrowser.DragMode = dragMode;
                    }
                    
                    _closeBrowserButton.onClick.AddListener(OnCloseBrowser);
                }
                
                await OverrideTransform();

                // Wait until initialized
                await _webBrowser.WaitUntilInitialized();

                if (_loadingSpinner != null)
                {
                    _loadingSpinner.gameObject.SetActive(false);
                }

                _webBrowser.WebView.LoadProgressChanged += OnLoadProgressChanged;
                _webBrowser.WebView.LoadFailed += OnPageLoadFailedParams;
            
                // Adjust some settings
                if (_platformState != null)
                {
                    if (_platformState.IsVR && !_platformState.IsVisionOS)
                    {
                        SetupVrKeyboard();
                    }

                    _webBrowser.NativeOnScreenKeyboardEnabled = _platformState.IsIOS || _platformState.IsVisionOS;
                    _webBrowser.DragThreshold = 25;
                    _webBrowser.DragMode = _platformState.IsVR || _platformState.IsIOS || _platformState.IsVisionOS ? DragMode.DragToScroll : DragMode.Disabled;
                }
            
                // Web address has changed. 
                _webBrowser.WebView.UrlChanged += WebView_UrlChangedHandler;

                // Load url in browser
                LoadInitialURL();

                _initialized = true;
            }
        }

        private void WebView_UrlChangedHandler(object sender, UrlChangedEventArgs urlChangedEventArgs)
        {
            if (Application.isEditor && _logUrlToConsole)
            {
                Debug.Log("URL CHANGED TO " + urlChangedEventArgs.Url);
            }
            
            OnUrlChanged(urlChangedEventArgs.Url);
        }

        private void LoadInitialURL()
        {
            if (Application.isEditor && _loadEditorUrl)
            {
                LoadUrl(_editorUrl);
            }
            else
            {
                var initialURL = GetInitialURL();
                if(initialURL != null)
                LoadUrl(initialURL);
            }
        }

        protected void LoadUrl(string url)
        {
            url = url.Trim();
            _lastLoadedUrl = url;
            _webBrowser?.WebView?.LoadUrl(url);
        }

        protected virtual string GetInitialURL()
        {
            return _defaultInitialURL;
        }

        private void OnPageLoadFailedParams(object sender, LoadFailedEventArgs e)
        {
            Debug.Log("[CreateCustomWebBrowser] OnPageLoadFailedParams "+ e);
            if (WebBrowserViewer.WebAddressCompare(e.Url, _lastLoadedUrl))
            {
                // Forward call with parameters
                OnPageLoadFailed(sender, e);
            }
            else
            {
                // ignore call. This is a common issue in at least Vuplex setups. We do not know the reason.
                Debug.Log("Ignored failed load of "+e.Url+ " since it is not our requested url "+_lastLoadedUrl);
            }
        }
        
        private void OnLoadProgressChanged(object sender, ProgressChangedEventArgs eventArgs)
        {
            Debug.Log("OnLoadProgressChanged "+ eventArgs);	
            switch (eventArgs.Type)
            {
                case ProgressChangeType.Started:
                {
                    // Invoke override method
                    OnPageLoadStarted();
                    // Display loading spinner, when the loading started
                    if (_loadingSpinner != null)
                    {
                        _loadingSpinner.gameObject.SetActive(true);
                    }

                    // Disable the spinner after some time,
                    // in case the Finished or Failed events weren't fired
                    // before that time is over
                    if (_loadingSpinnerTimeoutCoroutine != null)
                    {
                        StopCoroutine(_loadingSpinnerTimeoutCoroutine);
                        _loadingSpinnerTimeoutCoroutine = null;
                    }

                    _loadingSpinnerTimeoutCoroutine = StartCoroutine(DeactivateLoadingSpinnerOnTimeout());
                }
                    break;

                case ProgressChangeType.Failed:
                case ProgressChangeType.Finished:
                {
                    if (_loadingScreen != null && _loadingScreen.activeSelf)
                    {
                        _loadingScreen.SetActive(false);
                    }
                    if (_loadingSpinner != null)
                    {
                        _loadingSpinner.gameObject.SetActive(false);    
                    }
                    if (_loadingSpinnerTimeoutCoroutine != null)
                    {
                        StopCoroutine(_loadingSpinnerTimeoutCoroutine);
                        _loadingSpinnerTimeoutCoroutine = null;
                    }

                    // Invoke override method
                    if (eventArgs.Type == ProgressChangeType.Failed)
                    {
                        OnPageLoadFailed();    
                    }
                    else
                    {
                        OnPageLoadFinished();    
                    }
                }
                    break;
            }
        }
        
        #region Overrides

        /// <summary>
        /// Override called on url change.
        /// </summary>
        /// <param name="url">The current url.</param>
        protected virtual void OnUrlChanged(string url)
        {
        }

        /// <summary>
        /// Override called on load start.
        /// </summary>
        protected virtual void OnPageLoadStarted()
        {
        }

        /// <summary>
        /// Override called on load failed.
        /// </summary>
        protected virtual void OnPageLoadFailed()
        {
        }
        
        protected virtual void OnPageLoadFailed(object sender, LoadFailedEventArgs args)
        {
        }

        /// <summary>
        /// Override called on load finished.
        /// </summary>
        protected virtual void OnPageLoadFinished()
        {
        }
        #endregion
        /// <summary>
        /// Coroutine that is running when the loading spinner is visible.
        /// When the loading process takes a very long time, for example because of a faulty URL,
        /// the spinner is still visible for that time. We want the spinner to not be visible when
        /// we can't get to it anymore (= time over).
        /// </summary>
        /// <returns>The iterator for the coroutine</returns>
        private IEnumerator DeactivateLoadingSpinnerOnTimeout()
        {
            yield return new WaitForSeconds(_loadingSpinnerTimeoutTimeInSeconds);
            if (_loadingSpinner != null)
            {
                _loadingSpinner.gameObject.SetActive(false);
            }

            _loadingSpinnerTimeoutCoroutine = null;
        }

        protected virtual void OnCloseBrowser()
        {
            Debug.Log("OnCloseBrowser");
            DestroyBrowserInstance();
        }
        
        #region VrKeyboardFunctions

        private void SetupVrKeyboard()
        {
            _vrKeyboardUserState = new VRKeyboardUserState();
            _vrKeyboardUserState.Behaviour.Set(new KeyboardBehaviour
            {
                CloseKeyboardOnSubmit = false,
                InputField = null,
                KeyboardType = KeyboardType.Simple
            });
            _vrKeyboardUserState.CallbackHandler = this;
            _vrKeyboardUserState.CurrentTextInput.Set("");
            _vrKeyboardUserState.Publish();
            
            _vrKeyboardState.CallbackHandler.GiveMeFocus(_vrKeyboardUserState);
        }

        private void OnKeyboardInputReceived(char value)
        {
            if (_webBrowser == null || _webBrowser.WebView == null)
                return;

            _webBrowser.WebView.SendKey(value.ToString());
        }
        
        private void OnKeyboardInputReceived(string value)
        {
            if (_webBrowser == null || _webBrowser.WebView == null)
                return;

            _webBrowser.WebView.SendKey(value);
        }
        #endregion

        #region Cleanup

        /// <summary>
        /// Destroy webbrowser. Use via editor.
        /// </summary>
        public void DestroyBrowserInstance()
        {
            Debug.Log("DestroyBrowserInstance");
            // Release VRKeyboardFocus
            ReleaseVrKeyboardFocus();

            // Unregister callbacks
            UnregisterCallbacks();

            // Release resources
            // WebViewPrefab will perform this automatically but give WebGL extra time to finish it's work in DestroyBrowserInstance 
            LoadUrl("about:blank");

            // Destroy browser instance
            _webBrowser = null;	
            _closeBrowserButton = null;

            // Destroy browser container
            Destroy(gameObject);
        }

        private void UnregisterCallbacks()
        {
            if (_webBrowser == null || _webBrowser.WebView == null)
                return;
            
            // unregister web browsing events
            _webBrowser.WebView.UrlChanged -= WebView_UrlChangedHandler;
            _webBrowser.WebView.LoadProgressChanged -= OnLoadProgressChanged;	
            _webBrowser.WebView.LoadFailed -= OnPageLoadFailedParams;
        }


        private void ReleaseVrKeyboardFocus()
        {
            // Release VRKeyboardFocus
            if (_vrKeyboardUserState != null && _platformState != null && _platformState.IsVR && !_platformState.IsVisionOS)
            {
                _vrKeyboardState.CallbackHandler.ReleaseFocus();
                _vrKeyboardUserState = null;
            }
        }
        
        #endregion

        #region VRKeyboard.ICallbackHandler
        
        void VRKeyboardUserState.ICallbackHandler.SetInput(string text)
        {
        }

        void VRKeyboardUserState.ICallbackHandler.CharInvoked(char character)
        {
            OnKeyboardInputReceived(character);
        }

        void VRKeyboardUserState.ICallbackHandler.BackSpace()
        {
            OnKeyboardInputReceived("Backspace");
        }

        void VRKeyboardUserState.ICallbackHandler.Submit()
        {
            OnKeyboardInputReceived("Enter");
        }

        #endregion

    }
}
