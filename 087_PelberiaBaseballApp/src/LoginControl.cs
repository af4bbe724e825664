using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.TextFormatting;
using ReactiveUI;
using Pelberia.Controls;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Resources;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App;

public sealed partial class LoginControl : NavigationViewBase<ILoginViewModel>
{
    public LoginControl()
    {
        InitializeComponent();
        LocalizationHelper.SetFontFamily(this);
        // XAML x:Static values are read once at load, so they never follow a culture change; this
        // handler reassigns every localized text. A new localized element needs a line here too.
        AppContainer.Current.GetInstance<ILocalizationStateProvider>().CurrentCultureChanged.Listen(this, () =>
        {
            LocalizationHelper.SetFontFamily(this);         

            LoginButton.Content = Master.IdentityServerLogin;
            RememberMeCheckBox.Content = Master.RememberMe;
            WelcomeLabel.Text = Master.WelcomeMessage;
            technicalSupportText.Text = Master.TechnicalSupport;
            usSupportText.Text = Master.USSupport;
            phoneLineText.Text = Master.PhoneLine;
            phoneLineValueText.Text = Master.PhoneNumberUSSupport;
            emailText.Text = Master.Email;
            emailValueText.Text = Master.EmailUSSupport;
            InternationalSupportText.Text = Master.InternationalSupport;
            // The international block reuses the same Email label as the US block.
            emailISText.Text = Master.Email;
            emailISValueText.Text = Master.EmailInternationalSupport;

            // The error text is mapped again from the message type, so a shown error switches to
            // the new language.
            RefreshLoginErrorMesageText(ErrorTextBlock, ViewModel.MessageType);
        });
    }

    /// <summary>
    /// None and any unlisted value clear the text. ErrorInProgress shows a progress message from
    /// Master rather than an entry from Errors.
    /// </summary>
    private void RefreshLoginErrorMesageText(TextBlock textBlock, LoginErrorMessageType errorType)
    {
        switch (errorType)
        {
            case LoginErrorMessageType.None:
                textBlock.Text = string.Empty;
                break;
            case LoginErrorMessageType.Error:
                textBlock.Text = Errors.LoginError;
                break;
            case LoginErrorMessageType.ErrorNoPermissions:
                textBlock.Text = Errors.ErrorNoPermissions;
                break;
            case LoginErrorMessageType.Exception:
                textBlock.Text = Errors.UnknownLoginError;
                break;
            case LoginErrorMessageType.ErrorInProgress:
                textBlock.Text = Master.LoginInProgress;
                break;
            default:
                textBlock.Text = string.Empty;
                break;
        }
    }
}
