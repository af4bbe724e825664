/*
 * Implements the login dialog contract on an Avalonia window, with subclasses supplying the actual
 * controls through abstract properties. The loading and error setters store a flag and recompute
 * which of the web view, the loading overlay and the error panel is visible. The retry setter also
 * shows or hides the retry button. Navigation start and completion events of the web view are
 * passed to the NavigatedTo callback. A subclass must call InitializeDialog once its controls
 * exist.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia;
using Avalonia.Interactivity;
using Key = Avalonia.Input.Key;
using System.Windows.Input;
using Button = Avalonia.Controls.Button;

namespace Pelberia.Client.Security.IdentityServer.View
{
    public abstract class IdentityLoginDialogAvWindowBase : Window, ILoginDialog
    {
        private bool _hasError;
        private bool _isLoading;
        private bool _isLoginInProgress;
        private Action? _retry;
        protected abstract Control RootContent { get; }
        protected abstract NativeWebView WebView { get; }
        protected abstract Control LoadingOverlay { get; }
        protected abstract Control ErrorPanel { get; }
        protected abstract TextBlock ErrorMessageTextBlock { get; }
        protected abstract Button RetryButton { get; }

        /// <summary>
        /// Default size and placement. Subclass constructors run afterwards and can override these
        /// values, as the logout window does.
        /// </summary>
        protected IdentityLoginDialogAvWindowBase()
        {
            Width = 600;
            Height = 630;
            CanResize = true;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        
        public Action<Uri>? NavigatedTo { get; set; }

        public virtual bool IsInteractionEnabled
        {
            get => RootContent.IsEnabled;
            set => RootContent.IsEnabled = value;
        }

        public bool IsLoading
        {
            set
            {
                _isLoading = value;
                UpdateVisualState();
            }
        }

        public bool HasError
        {
            set
            {
                _hasError = value;
                UpdateVisualState();
            }
        }

        public string ErrorMessage
        {
            set => ErrorMessageTextBlock.Text = value ?? string.Empty;
        }

        public Action? Retry
        {
            set
            {
                _retry = value;
                // Assigning null hides the button, so retry is offered only while a handler is
                // set.
                RetryButton.IsVisible = value != null;
            }
        }
        
        /// <summary>
        /// Setting true hides the window, and setting false shows it again only if it is hidden.
        /// Repeating the current value returns early without calling Hide or Show.
        /// </summary>
        public bool IsLoginInProgress
        {
            get => _isLoginInProgress;
            set
            {
                if (_isLoginInProgress == value)
                {
                    return;
                }

                _isLoginInProgress = value;
                if (value)
                {
                    Hide();
                }
                else if (!IsVisible)
                {
                    Show();
                }
            }
        }

        protected void InitializeDialog()
        {
            // The handler reads _retry when the button is clicked, so a Retry assigned later still
            // takes effect.
            RetryButton.Click += (_, _) => _retry?.Invoke();

            // Both events report the request URI, so one navigation can reach the callback twice:
            // once when it starts and once when it completes.
            WebView.NavigationStarted += (_, e) => NotifyNavigated(e.Request);
            WebView.NavigationCompleted += (_, e) => NotifyNavigated(e.Request);

            // Applies the initial state. With both flags false, the web view is visible and the
            // overlay and error panel are hidden.
            UpdateVisualState();
        }

        public virtual void Navigate(string url)
        {
            // The Uri constructor throws for a relative or malformed url.
            WebView.Source = new Uri(url, UriKind.Absolute);
        }

        public void ShowDialog()
        {
            // Opens modally over the main window of a classic desktop lifetime. With no such
            // window it falls back to a modeless Show.
            var mainWindow = GetMainWindow();
            if (mainWindow == null)
            {
                Show();
                return;
            }

            ShowDialog(mainWindow);
        }

        private void NotifyNavigated(Uri? uri)
        {
            if (uri == null)
                return;

            NavigatedTo?.Invoke(uri);
        }


        /// <summary>
        /// Loading takes priority over error. With both flags true only the overlay shows, with
        /// only _hasError the error panel shows, and the web view shows only when neither flag is
        /// set.
        /// </summary>
        private void UpdateVisualState()
        {
            var showWebView = !_isLoading && !_hasError;

            WebView.IsVisible = showWebView;
            LoadingOverlay.IsVisible = _isLoading;
            ErrorPanel.IsVisible = !_isLoading && _hasError;
        }

        private static Window? GetMainWindow()
        {
            return (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // On macOS, Cmd+Q closes the application's main window. The key still goes to the base
            // handler afterwards.
            if(PlatformHelper.IsOsx && e.Key == Key.Q && e.KeyModifiers == KeyModifiers.Meta)
            {
                GetMainWindow()?.Close();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// The explicit implementation routes ILoginDialog.Close to Window.Close.
        /// </summary>
        void ILoginDialog.Close()
        {
            base.Close();
        }
        string ILoginDialog.Title
        {
            get => Title;
            set => Title = value;
        }
    }
}
