using System.Reactive;
using Avalonia.Headless.XUnit;
using Pelberia.Editor;
using Pelberia.Editor.App.AppCode;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Security;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.EditorApp;

public class SignInAtStartTests
{
    // The start asks the bootstrapped dialog service for the sign-in dialog: it is built, shown in the
    // login window and signs in through the authentication service; here the sign-in finds no server.
    [AvaloniaFact]
    public void The_sign_in_dialog_opens_through_the_bootstrapped_dialog_service_and_shows_why_sign_in_failed()
    {
        var previous = DependencyResolver.Container;
        try
        {
            // The program's handler of what its events' subscribers throw logs it and goes on.
            var application = Fake<IApplication>(out _, (m, _) => m.Name == nameof(IApplication.GetExceptionHandler) ? Observer.Create<Exception>(_ => { }) : null);
            AppBootstrapper.Initialize(application, Fake<IStorageLocator>(out _));
            var container = DependencyResolver.Container;
            var offline = Fake<ILoginResult>(out _, (m, _) => m.Name == "get_IsOffline" ? true : null);
            var signIn = Fake<IAuthenticationService>(out var signInCalls,
                (m, _) => m.Name == nameof(IAuthenticationService.LogInAsync) ? Task.FromResult(offline) : null);
            container.RegisterSingleton(() => signIn);
            // The program's settings (read from its config file) name this machine.
            container.RegisterSingleton(() => Fake<IAppConfigurationService>(out _, (m, _) => m.ReturnType == typeof(string) ? "https://localhost/" : null));
            var dialogs = container.GetService<IDialogService>();
            container.GetService<IDialogLocator>().Register<MainWindowStandInViewModel, MainWindowStandIn>();
            var mainWindow = new MainWindowStandInViewModel(new InfrastructureBroker(container), new AppBroker(container));
            dialogs.NavigateTo(mainWindow);

            dialogs.NavigateTo<IdentityServerLoginDialogViewModel>();

            var login = Assert.IsType<IdentityServerLoginDialogViewModel>(dialogs.GetAllDialogs().Last());
            Assert.IsType<IdentityServerDialogAdapter>(dialogs.GetCurrentNavigationItem().Dialog);
            Assert.Same(login, Assert.Single(signInCalls, c => c.Method == nameof(IAuthenticationService.LogInAsync)).Args[0]);
            Assert.StartsWith("Connectivity cannot be established for login.", login.ErrorMessage);
            login.GoBack();
            Assert.Same(mainWindow, Assert.Single(dialogs.GetAllDialogs()));
            mainWindow.GoBack();
        }
        finally
        {
            DependencyResolver.Container = previous;
        }
    }

    // The main window's place on the dialog stack (the program's main window needs the program's App).
    public sealed class MainWindowStandInViewModel(InfrastructureBroker infrastructure, AppBroker app) : WindowViewModel(infrastructure, app);

    public sealed class MainWindowStandIn(MainWindowStandInViewModel viewModel) : WindowBase(viewModel);
}
