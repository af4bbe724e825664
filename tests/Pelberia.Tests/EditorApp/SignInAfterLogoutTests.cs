/*
 * Boots the editor's dependency container with faked application, storage, authentication and
 * configuration services, puts a main window on the dialog stack, and runs the menu's log out.
 * Each fake answers by method name through a handler and records its calls. The global container
 * is put back and the temp folder deleted whatever the outcome.
 */
using System.Reactive;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Pelberia.Editor;
using Pelberia.Editor.App.AppCode;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.Services.Security;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

using static Pelberia.Tests.EditorApp.SignInAtStartTests;
using static Pelberia.Tests.VideoExpress.LoginViewModelTests;

namespace Pelberia.Tests.EditorApp;

public class SignInAfterLogoutTests
{
    // The menu's Log out runs the sign-out dialog; once the user is signed out, the sign-in dialog opens again.
    [AvaloniaFact]
    public async Task Logging_out_from_the_menu_opens_the_sign_in_dialog_again()
    {
        // Initialize replaces the static container, so the previous one is kept for the finally
        // block.
        var previous = DependencyResolver.Container;
        // A real, empty folder that the storage locator hands out for every string-returning
        // member.
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // The application's exception handler is an observer that ignores what it receives;
            // every other member returns null.
            var application = Fake<IApplication>(out _, (m, _) => m.Name == nameof(IApplication.GetExceptionHandler) ? Observer.Create<Exception>(_ => { }) : null);
            AppBootstrapper.Initialize(application, Fake<IStorageLocator>(out _, (m, _) => m.ReturnType == typeof(string) ? folder : null));
            var container = DependencyResolver.Container;
            // Collects the Logout handlers the adapter subscribes, so SignOut can raise the event
            // later.
            Action? signedOut = null;
            var offline = Fake<ILoginResult>(out _, (m, _) => m.Name == "get_IsOffline" ? true : null);
            var service = Fake<IAuthenticationService>(out var calls, (m, a) =>
            {
                // An event subscription arrives as a call to add_Logout, with the handler as its
                // only argument.
                if (m.Name == "add_Logout") signedOut += (Action)a[0];
                return m.Name switch
                {
                    nameof(IAuthenticationService.LogOutAsync) => SignOut(signedOut),
                    nameof(IAuthenticationService.LogInAsync) => Task.FromResult(offline),
                    _ => null
                };
            });
            // Registered after Initialize, so the adapter wrapping the fake and fed the
            // container's event manager is what gets resolved.
            container.RegisterSingleton<IAuthenticationService>(() => new AuthenticationServicePrismEventsAdapter(service, container.GetService<IEventManager>()));
            container.RegisterSingleton(() => Fake<IAppConfigurationService>(out _, (m, _) => m.ReturnType == typeof(string) ? "https://localhost/" : null));
            var dialogs = container.GetService<IDialogService>();
            container.GetService<IDialogLocator>().Register<MainWindowStandInViewModel, MainWindowStandIn>();
            var mainWindow = new MainWindowStandInViewModel(new InfrastructureBroker(container), new AppBroker(container));
            dialogs.NavigateTo(mainWindow);
            var menu = container.GetService<AppMenuViewModel>();

            await menu.DoFileLogOut();
            // Runs queued UI-thread jobs so the dialog opened after the sign-out reaches the stack
            // before the asserts.
            Dispatcher.UIThread.RunJobs();

            Assert.Contains(calls, c => c.Method == nameof(IAuthenticationService.LogOutAsync));
            // The stack must hold exactly the main window and then the sign-in dialog, in that
            // order.
            Assert.Equal(new[] { typeof(MainWindowStandInViewModel), typeof(IdentityServerLoginDialogViewModel) },
                dialogs.GetAllDialogs().Select(d => d.GetType()));
        }
        finally
        {
            DependencyResolver.Container = previous;
            Directory.Delete(folder, true);
        }
    }

    // The sign-out ends after the sign-out dialog has opened, as the identity server answers later.
    private static async Task<bool> SignOut(Action? signedOut)
    {
        // Yield makes LogOutAsync hand back an unfinished task, so the Logout handlers run only
        // after the caller has gone on.
        await Task.Yield();
        signedOut?.Invoke();
        return true;
    }
}
