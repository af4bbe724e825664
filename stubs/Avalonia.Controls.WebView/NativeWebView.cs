// Stand-in for Avalonia.Controls.WebView's NativeWebView (the package is served only for Avalonia 12,
// and no browser engine is at hand for Avalonia 11 here). It goes to the address it is sent to as a
// browser does, but renders no web content: it requests the address without following redirects
// itself, reports each navigation as started (the address, then each redirect's Location in turn) and
// the last one as completed once a page answers, showing the address and the answer's status. It stops
// where its owner takes a navigation in its handler: by sending it to another address, or by hiding or
// closing its window (as a sign-in dialog does on reaching its redirect URI). Cookies are kept, as a
// browser keeps them. Where LOGIN_HINT is set, a sign-in address gets it as its login_hint (which user
// signs in).
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Layout;
using Avalonia.Metadata;
using Avalonia.Threading;

[assembly: XmlnsDefinition("https://github.com/avaloniaui", "Avalonia.Controls")]

namespace Avalonia.Controls
{
    public class WebViewNavigationEventArgs : EventArgs
    {
        public WebViewNavigationEventArgs(Uri? request) => Request = request;

        public Uri? Request { get; }
    }

    public class NativeWebView : Decorator
    {
        public static readonly StyledProperty<Uri?> SourceProperty =
            AvaloniaProperty.Register<NativeWebView, Uri?>(nameof(Source));

        private static readonly HttpClient Http = new(new HttpClientHandler { AllowAutoRedirect = false });

        private readonly TextBlock _address = new()
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = Media.TextWrapping.Wrap
        };

        private int _navigation;

        public NativeWebView()
        {
            Child = _address;
        }

        public event EventHandler<WebViewNavigationEventArgs>? NavigationStarted;

        public event EventHandler<WebViewNavigationEventArgs>? NavigationCompleted;

        public Uri? Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == SourceProperty)
            {
                var uri = Source;
                // Where LOGIN_HINT is set (a user's id or e-mail), a sign-in address gets it as its login_hint, as the
                // user would type their name there.
                var hint = Environment.GetEnvironmentVariable("LOGIN_HINT");
                if (uri != null && !string.IsNullOrEmpty(hint) && uri.AbsolutePath.EndsWith("/connect/authorize") && !uri.Query.Contains("login_hint="))
                    uri = new Uri(uri + (uri.Query.Length > 0 ? "&" : "?") + "login_hint=" + Uri.EscapeDataString(hint));
                var navigation = ++_navigation;
                _address.Text = uri?.ToString() ?? string.Empty;
                // A browser loads the page after the call that set the address has returned.
                if (uri != null)
                    Dispatcher.UIThread.Post(() => _ = BrowseAsync(uri, navigation));
            }
        }

        private async Task BrowseAsync(Uri uri, int navigation)
        {
            while (true)
            {
                _address.Text = uri.ToString();
                NavigationStarted?.Invoke(this, new WebViewNavigationEventArgs(uri));
                // What the owner's handler posted (a close, another address) runs before the request.
                await Dispatcher.UIThread.InvokeAsync(() => { }, DispatcherPriority.Background);
                if (navigation != _navigation || TopLevel.GetTopLevel(this) is not { IsVisible: true })
                    return;

                Uri? location = null;
                string answer;
                try
                {
                    using var response = await Http.GetAsync(uri);
                    if ((int)response.StatusCode is >= 300 and < 400 && response.Headers.Location != null)
                        location = new Uri(uri, response.Headers.Location);
                    answer = $"{(int)response.StatusCode} {response.ReasonPhrase}";
                }
                catch (HttpRequestException e)
                {
                    answer = e.Message;
                }

                if (navigation != _navigation)
                    return;
                if (location == null)
                {
                    _address.Text = uri + Environment.NewLine + answer;
                    NavigationCompleted?.Invoke(this, new WebViewNavigationEventArgs(uri));
                    return;
                }

                uri = location;
            }
        }
    }
}
