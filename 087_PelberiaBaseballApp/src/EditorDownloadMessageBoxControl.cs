/*
 * Builds a message box for a failed connection to the editor. It binds the named controls from its
 * XAML and shows the configured editor download URL as the link's content. It also registers a
 * handler that, when the UI culture changes, fills the caption, error text, link prompt and OK
 * button from localized resources.
 */
using Pelberia.Baseball.Resources.Core;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.Services;
using Pelberia.Controls;

namespace Pelberia.Baseball.App
{
    public partial class EditorDownloadMessageBoxControl : UserControl
    {
        internal global::Avalonia.Controls.TextBlock captionTextBlock;
        internal global::Avalonia.Controls.TextBlock unableToConnectToEditorErrorText;
        internal global::Avalonia.Controls.TextBlock pleaseDownloadEditorLinkText;
        internal global::Pelberia.Controls.Link downloadEditorLinkButton;
        internal global::Avalonia.Controls.Button okButton;

        private void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
            var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
            captionTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("captionTextBlock");
            unableToConnectToEditorErrorText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("unableToConnectToEditorErrorText");
            pleaseDownloadEditorLinkText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("pleaseDownloadEditorLinkText");
            downloadEditorLinkButton = nameScope?.Find<global::Pelberia.Controls.Link>("downloadEditorLinkButton");
            okButton = nameScope?.Find<global::Avalonia.Controls.Button>("okButton");
        }

        public EditorDownloadMessageBoxControl()
        {
            // Must run before anything below, since it fills the control fields that the URL
            // assignment and the culture handler write to.
            this.InitializeComponent();

            var downloadeditorUrl = AppContainer.Current.GetInstance<IConfigurationProvider>().DownloadEditorUrl;

            downloadEditorLinkButton.Content = downloadeditorUrl;

            AppContainer.Current.GetInstance<ILocalizationStateProvider>().CurrentCultureChanged.Listen(this, () =>
            {
                this.captionTextBlock.Text = Pelberia.Baseball.Resources.Core.Errors.ConnectionFailedCaption;
                this.unableToConnectToEditorErrorText.Text = Errors.UnableToConnectToEditorError;
                this.pleaseDownloadEditorLinkText.Text = Master.PleaseDownloadEditorLink;
                this.okButton.Content = Master.OK;
            });
        }
    }
}
