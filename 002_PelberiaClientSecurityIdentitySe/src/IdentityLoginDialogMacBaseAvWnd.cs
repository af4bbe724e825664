using System;
using Pelberia.Client.Security;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Controls.Primitives;
using ReactiveUI;
using Pelberia.Security.IdentityServer.Mac.Simple;
using Control = Avalonia.Controls.Control;
using Window = Avalonia.Controls.Window;

namespace Pelberia.Security.IdentityServer.Mac
{
    /// <summary>
    /// Avalonia login dialog that hosts a native WKWebView above a footer, with an error panel that
    /// takes the browser's place.
    /// </summary>
    public class IdentityLoginDialogMacBaseAvWnd : Window, ILoginDialog
    {
        private IDisposable? _onClose;

        public static readonly StyledProperty<string?> ErrorMessageProperty =
            AvaloniaProperty.Register<IdentityLoginDialogMacBaseAvWnd, string?>(nameof(ErrorMessage));
        
        
        public Action<Uri> NavigatedTo { get; set; }
        public Action<Uri> NavigatingTo { get; set; }

        void ILoginDialog.Close()
        {
            Close();
        }

        string ILoginDialog.Title
        {
            get => Title;
            set => Title = value;
        }

        public virtual bool IsInteractionEnabled
        {
            get => IsEnabled;
            set => IsEnabled = value;
        }

        public bool IsLoading { get; set; }

        /// <summary>
        /// Visibility of the error panel is the stored state; setting it always shows exactly one
        /// of the error panel and the web view.
        /// </summary>
        public bool HasError
        {
            get => _errorView.IsVisible;

            set
            {
                if (value)
                {
                    _errorView.IsVisible = true;
                    _webView.IsVisible = false;
                } else 
                {
                    _webView.IsVisible = true;
                    _errorView.IsVisible = false;
                }
            }
        }

        public string? ErrorMessage
        {
            get => GetValue(ErrorMessageProperty);
            set => SetValue(ErrorMessageProperty, value);
        }

        public Action Retry { get; set; }

        private readonly WebViewControlHost _webView;
        private readonly Control _errorView;

        /// <summary>
        /// Throws if the application does not use the classic desktop lifetime, because the cast
        /// result is null.
        /// </summary>
        public Window? MainWindow =>
            (Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).MainWindow;

        private bool _isLoginInProgress;

        /// <summary>
        /// Entering the in-progress state hides the dialog and makes the main window hit-testable;
        /// leaving it disables hit-testing on the main window and reshows the dialog as its owned
        /// child. Setting the same value twice does nothing.
        /// </summary>
        public bool IsLoginInProgress
        {
            get => _isLoginInProgress;
            set
            {
                if (_isLoginInProgress != value)
                {
                    _isLoginInProgress = value;
                    if (_isLoginInProgress)
                    {
                        // Assumes a main window exists; a null one throws here.
                        MainWindow!.IsHitTestVisible = true;
                        Hide();
                    }
                    else
                    {
                        MainWindow!.IsHitTestVisible = false;
                        Show(MainWindow);
                    }
                }
            }
        }

        public IdentityLoginDialogMacBaseAvWnd()
        {
            Width = 600;
            Height = 630;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            RequestedThemeVariant = Avalonia.Styling.ThemeVariant.Light;

            // Removes the system title bar and chrome, so the window has no close button of its
            // own.
            SetNoBorder(this);


            var retryButton = new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextAlignment = TextAlignment.Center,
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(10)
                };
            // The text follows ErrorMessage as it changes, because the binding watches the styled
            // property.
            retryButton.Bind(TextBlock.TextProperty, this.WhenAnyValue(x => x.ErrorMessage));

            _errorView = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    Spacing = 10,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Children =
                    {
                        retryButton,
                        new Button
                        {
                            Content = "Retry",
                            Command = ReactiveCommand.Create(() => Retry?.Invoke())
                        }
                    }
                }
                ;

            _webView = new WebViewControlHost();
            // Only NavigatedTo is forwarded; NavigatingTo is never raised by this window.
            _webView.NavigatedTo += url => NavigatedTo?.Invoke(url);
            


            // Disposing the close handle once and nulling it keeps a repeated Closed event
            // harmless.
            Closed += (s, e) =>
                {
                    _onClose?.Dispose();
                    _onClose = null;
                };

            var footer = new SupportInfoControl();
            // The grid has only two rows, "*" and Auto; Avalonia clamps row 2 to the last row, so
            // the footer goes in the Auto row.
            footer.SetValue(Grid.RowProperty, 2);

            var grid = new Grid()
                {
                    RowDefinitions = new RowDefinitions("*, Auto")
                    , Children =
                    {
                        _errorView,
                        _webView,
                        footer,
                    }
                }
                ;
            // Starts with the web view visible and the error panel hidden.
            HasError = false;
            Content = grid;
        }


        private static void SetNoBorder(Window window)
        {
            window.CanResize = false;
            window.ExtendClientAreaToDecorationsHint = true;
            window.ExtendClientAreaChromeHints = ExtendClientAreaChromeHints.NoChrome;
            // -1 asks for the default title bar height within the extended client area.
            window.ExtendClientAreaTitleBarHeightHint = -1;
        }

        public virtual void Navigate(string url)
        {
            _webView.Navigate(url);
        }

        /// <summary>
        /// Modal over the main window, skipped while a login is in progress because the dialog is
        /// then hidden on purpose.
        /// </summary>
        public virtual void ShowDialog()
        {
            if (!IsLoginInProgress)
            {
                ShowDialog(MainWindow);
            }
        }
    }
    
    
}
