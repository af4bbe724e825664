// Stand-in for Avalonia.Controls.WebView's NativeWebView (the package is served only for Avalonia 12,
// and no browser engine is at hand for Avalonia 11 here). It shows the address it is sent to and
// reports each navigation to it as started and then completed, as the real control does once a
// page loads; it renders no web content.
using System;
using Avalonia.Layout;
using Avalonia.Metadata;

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

        private readonly TextBlock _address = new()
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            TextWrapping = Media.TextWrapping.Wrap
        };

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
                _address.Text = uri?.ToString() ?? string.Empty;
                // A browser loads the page after the call that set the address has returned.
                Threading.Dispatcher.UIThread.Post(() =>
                {
                    NavigationStarted?.Invoke(this, new WebViewNavigationEventArgs(uri));
                    NavigationCompleted?.Invoke(this, new WebViewNavigationEventArgs(uri));
                });
            }
        }
    }
}
