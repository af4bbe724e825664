/*
 * Login view that finds its named text blocks, check box and button after loading its XAML, then
 * refills their text from the Master and Errors resources. It subscribes to the localization state
 * provider's culture-changed event; each time the culture changes, it reapplies the font family,
 * rewrites every label, and rebuilds the error line from the view model's current MessageType.
 * InitializeComponent must run before that subscription, because the callback dereferences the
 * fields it fills.
 */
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
    internal global::Avalonia.Controls.TextBlock WelcomeLabel;
    internal global::Avalonia.Controls.TextBlock ErrorTextBlock;
    internal global::Avalonia.Controls.CheckBox RememberMeCheckBox;
    internal global::Avalonia.Controls.Button LoginButton;
    internal global::Avalonia.Controls.TextBlock technicalSupportText;
    internal global::Avalonia.Controls.TextBlock usSupportText;
    internal global::Avalonia.Controls.TextBlock phoneLineText;
    internal global::Avalonia.Controls.TextBlock phoneLineValueText;
    internal global::Avalonia.Controls.TextBlock emailText;
    internal global::Avalonia.Controls.TextBlock emailValueText;
    internal global::Avalonia.Controls.TextBlock InternationalSupportText;
    internal global::Avalonia.Controls.TextBlock emailISText;
    internal global::Avalonia.Controls.TextBlock emailISValueText;

    /// <summary>
    /// With loadXaml false the XAML is not loaded, but the named lookups still run. Because of the
    /// null-conditional, a missing name scope leaves every field null, and a name absent from the
    /// scope leaves just that field null.
    /// </summary>
    private void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        var nameScope = global::Avalonia.Controls.NameScopeExtensions.FindNameScope(this);
        WelcomeLabel = nameScope?.Find<global::Avalonia.Controls.TextBlock>("WelcomeLabel");
        ErrorTextBlock = nameScope?.Find<global::Avalonia.Controls.TextBlock>("ErrorTextBlock");
        RememberMeCheckBox = nameScope?.Find<global::Avalonia.Controls.CheckBox>("RememberMeCheckBox");
        LoginButton = nameScope?.Find<global::Avalonia.Controls.Button>("LoginButton");
        technicalSupportText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("technicalSupportText");
        usSupportText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("usSupportText");
        phoneLineText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("phoneLineText");
        phoneLineValueText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("phoneLineValueText");
        emailText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("emailText");
        emailValueText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("emailValueText");
        InternationalSupportText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("InternationalSupportText");
        emailISText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("emailISText");
        emailISValueText = nameScope?.Find<global::Avalonia.Controls.TextBlock>("emailISValueText");
    }

    public LoginControl()
    {
        // Must come first, since the fields stay null until this call assigns them.
        InitializeComponent();
        // At construction only the font family is set; the labels get their text only when the
        // culture changes.
        LocalizationHelper.SetFontFamily(this);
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
            // Reuses the same Master.Email label as emailText; only the value line differs.
            emailISText.Text = Master.Email;
            emailISValueText.Text = Master.EmailInternationalSupport;

            // Reads MessageType at the moment of the culture change so the current message is
            // re-translated. For example, with LoginError pending, the line becomes
            // Errors.LoginError in the new culture.
            RefreshLoginErrorMesageText(ErrorTextBlock, ViewModel.MessageType);
        });
    }

    /// <summary>
    /// None and any unlisted value clear the text. InfoLoginInProgress shows a progress message from
    /// Master rather than an entry from Errors.
    /// </summary>
    private void RefreshLoginErrorMesageText(TextBlock textBlock, LoginErrorMessageType errorType)
    {
        // Unknown maps to Errors.UnknownLoginError; that resource is distinct from the empty text
        // used by the default branch.
        switch (errorType)
        {
            case LoginErrorMessageType.None:
                textBlock.Text = string.Empty;
                break;
            case LoginErrorMessageType.LoginError:
                textBlock.Text = Errors.LoginError;
                break;
            case LoginErrorMessageType.NoPermission:
                textBlock.Text = Errors.ErrorNoPermissions;
                break;
            case LoginErrorMessageType.Unknown:
                textBlock.Text = Errors.UnknownLoginError;
                break;
            case LoginErrorMessageType.InfoLoginInProgress:
                textBlock.Text = Master.LoginInProgress;
                break;
            default:
                textBlock.Text = string.Empty;
                break;
        }
    }
}
