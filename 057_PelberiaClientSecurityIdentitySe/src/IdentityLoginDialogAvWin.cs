/*
 * Loads the login window's layout from its XAML and hands the named controls to the base class,
 * which uses them to switch between the web view, the loading overlay and the error panel. The
 * order of construction matters. The theme is set, the markup is loaded and each control is looked
 * up by name. Only then does InitializeDialog wire the events, because it reads the abstract
 * control properties that return these fields.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Threading;

namespace Pelberia.Client.Security.IdentityServer.View
{
    public partial class IdentityLoginDialogAvWin : IdentityLoginDialogAvWindowBase
    {
        private Grid _mainLayout;
        private NativeWebView _webBrowser;
        private Border _loadingPanel;
        private StackPanel _errorView;
        private TextBlock _errorMessageText;
        private Button _retryButtonControl;

        public IdentityLoginDialogAvWin()
        {
            // Pins the window to the light theme variant instead of inheriting the application's
            // variant.
            RequestedThemeVariant = ThemeVariant.Light;
            InitializeComponent();
            // Each lookup throws if the markup has no control with that name and type, so a
            // missing element fails at construction rather than later as a null reference.
            _mainLayout = this.FindControl<Grid>("MainLayout") ?? throw new InvalidOperationException("MainLayout was not found.");
            _webBrowser = this.FindControl<NativeWebView>("WebBrowser") ?? throw new InvalidOperationException("WebBrowser was not found.");
            _loadingPanel = this.FindControl<Border>("LoadingPanel") ?? throw new InvalidOperationException("LoadingPanel was not found.");
            _errorView = this.FindControl<StackPanel>("ErrorView") ?? throw new InvalidOperationException("ErrorView was not found.");
            _errorMessageText = this.FindControl<TextBlock>("ErrorMessageText") ?? throw new InvalidOperationException("ErrorMessageText was not found.");
            _retryButtonControl = this.FindControl<Button>("RetryButtonControl") ?? throw new InvalidOperationException("RetryButtonControl was not found.");
            // Must come after all six fields are assigned, since it subscribes to the retry button
            // and web view and then calls UpdateVisualState.
            InitializeDialog();
        }

        protected override Control RootContent => _mainLayout;

        protected override NativeWebView WebView => _webBrowser;

        protected override Control LoadingOverlay => _loadingPanel;
        
        protected override Control ErrorPanel => _errorView;

        protected override TextBlock ErrorMessageTextBlock => _errorMessageText;

        protected override Button RetryButton => _retryButtonControl;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
