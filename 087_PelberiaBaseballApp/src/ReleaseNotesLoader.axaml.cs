/*
 * Loads this view's markup, binds four named controls, and refreshes the button and label text
 * whenever the current culture changes. On macOS the details box font is also reset by language.
 */
using Avalonia.Media;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App
{
    public partial class ReleaseNotesView : UserControl
    {
       internal global::Avalonia.Controls.TextBlock includesChangesText;
       internal global::Avalonia.Controls.TextBox releaseDetails;
       internal global::Avalonia.Controls.Button releaseNotesButton;
       internal global::Avalonia.Controls.Button closeNotesButton;

       /// <summary>
       /// With loadXaml false, nothing is loaded here, and if no name scope is found every field
       /// stays null.
       /// </summary>
       private void InitializeComponent(bool loadXaml = true)
       {
           if (loadXaml)
           {
               global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
           }
           var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
           includesChangesText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("includesChangesText");
           releaseDetails = nameScope?.Find<global::Avalonia.Controls.TextBox>("releaseDetails");
           releaseNotesButton = nameScope?.Find<global::Avalonia.Controls.Button>("releaseNotesButton");
           closeNotesButton = nameScope?.Find<global::Avalonia.Controls.Button>("closeNotesButton");
       }

       public ReleaseNotesView()
        {
            // This must run before the listener is registered, because the callback writes to the
            // control fields.
            InitializeComponent();

            AppContainer.Current.GetInstance<ILocalizationStateProvider>().CurrentCultureChanged.Listen(this, () =>
            {
                closeNotesButton.Content = Master.OK;
                releaseNotesButton.Content = Master.ReleaseNotes;
                includesChangesText.Text = Master.IncludesChanges;

                // Other platforms keep whatever font the markup sets.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    releaseDetails.FontFamily = LocalizationHelper.GetFontFamilyByLanguageForTextBoxOnMacOS();
                }
            });
        }
    }
}
