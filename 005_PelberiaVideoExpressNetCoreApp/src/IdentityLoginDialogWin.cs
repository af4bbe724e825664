using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Threading;
using Pelberia.Security.IdentityServer;

namespace Pelberia.Security.IdentityServer.Win2;

/// <summary>
/// The sign-in dialog of every platform but macOS. No embedded web browser control is at hand
/// here, so this plain stand-in shows the address of the identity server's sign-in page; closing
/// it ends the sign-in as cancelled (LoginModalBrowserHelper's "Closed").
/// </summary>
public sealed class IdentityLoginDialogWin : ILoginModalBrowserDialog
{
    private readonly double _zoomFactor;
    private Window? _window;
    private TextBox? _address;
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
            _address = new TextBox { IsReadOnly = true, Text = _url, TextWrapping = Avalonia.Media.TextWrapping.Wrap };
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
                        _address,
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
            if (_address != null)
            {
                _address.Text = url;
            }
        });
    }

    /// <summary>No browser, so no cookie store to put it in.</summary>
    public void SetCookie(string url, string path, string key, string data, bool httpOnly = false)
    {
    }
}
