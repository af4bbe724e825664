using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Threading;
using Pelberia.Security.IdentityServer;

namespace Pelberia.Security.IdentityServer.Win2;

/// <summary>
/// The sign-in dialog of every platform but macOS: it shows the identity server's sign-in pages in
/// the web view of the Editor's login window and reports each navigation to LoginModalBrowserHelper
/// (NavigatingTo as it starts, NavigatedTo once its page has loaded); closing it ends the sign-in as
/// cancelled (LoginModalBrowserHelper's "Closed").
/// </summary>
public sealed class IdentityLoginDialogWin : ILoginModalBrowserDialog
{
    private readonly double _zoomFactor;
    private Window? _window;
    private NativeWebView? _webView;
    private string? _url;
    private bool _isInteractionEnabled = true;

    public IdentityLoginDialogWin(double zoomFactor)
    {
        _zoomFactor = zoomFactor;
    }

    public event EventHandler? Closed;

    public Action<Uri>? NavigatedTo { get; set; }

    public Action<Uri>? NavigatingTo { get; set; }

    public bool IsInteractionEnabled
    {
        get => _isInteractionEnabled;
        set
        {
            _isInteractionEnabled = value;
            if (_window != null)
            {
                _window.IsEnabled = value;
            }
        }
    }

    public void ShowDialog()
    {
        Dispatcher.UIThread.Post(() =>
        {
            _webView = new NativeWebView { Source = _url == null ? null : new Uri(_url) };
            _webView.NavigationStarted += (_, e) => NavigatingTo?.Invoke(e.Request!);
            _webView.NavigationCompleted += (_, e) => NavigatedTo?.Invoke(e.Request!);
            _window = new Window
            {
                Title = "Sign in",
                Width = 600 * _zoomFactor,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                IsEnabled = _isInteractionEnabled,
                Content = new StackPanel
                {
                    Margin = new Avalonia.Thickness(15),
                    Spacing = 10,
                    Children =
                    {
                        new TextBlock { Text = "Sign-in page:" },
                        _webView,
                    },
                },
            };
            _window.Closed += (_, _) => Closed?.Invoke(this, EventArgs.Empty);
            _window.Show();
        });
    }

    public void Close() => Dispatcher.UIThread.Post(() => _window?.Close());

    public void Navigate(string url)
    {
        _url = url;
        Dispatcher.UIThread.Post(() =>
        {
            if (_webView != null)
            {
                _webView.Source = new Uri(url);
            }
        });
    }

    /// <summary>The web view takes no cookie from outside, so the culture cookie is not set.</summary>
    public void SetCookie(string url, string path, string key, string data, bool httpOnly = false)
    {
    }
}
