/*
 * Avalonia application object. It puts a property accessor plugin ahead of the existing binding
 * accessors, loads the XAML, and on macOS installs the native app menu. Once the framework is
 * initialized under a classic desktop lifetime, it installs the synchronization context, maps the
 * main window to its view model and navigates to it. It then opens the sign-in dialog and hands
 * the first command-line argument to the URI handler. SetMainWindow lets other code assign the
 * desktop main window afterwards.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;

using Pelberia.Client;
using Pelberia.Client.Communication.Interfaces;
using Pelberia.Editor.Avalonia.Utils;
using Pelberia.Editor.Avalonia.Views;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.View.Services;
using Pelberia.Editor.View.Utilities;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;

using System.Linq;

namespace Pelberia.Editor.Avalonia;

public class App : Application
{
    public override void RegisterServices()
    {
        base.RegisterServices();
        // Inserting at index 0 makes this plugin the first accessor tried when a binding resolves
        // a property, ahead of every accessor already registered.
        BindingPlugins.PropertyAccessors.Insert(0, new DynamicNotifiableObjectPropertyAccessorPlugin());
    }
    
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
        base.Initialize();

        Name = "Synergy Editor";

        if (PlatformHelper.IsOsx)
        {
            INativeMenuHandler nativeMenu = DependencyResolver.Get<INativeMenuHandler>();
            NativeMenuBuilder nativeMenuBuilder = DependencyResolver.Get<NativeMenuBuilder>();
            
            // When no native menu handler resolves, initialization stops here and no app menu is
            // built.
            if (nativeMenu is null)
                return;
            
            nativeMenu.SetAppMenu(nativeMenuBuilder.BuildAppMenu());
        }
    }
    
    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            AvaloniaSynchronizationContext.InstallIfNeeded();

            // The locator has to know which window belongs to MainWindowViewModel before
            // NavigateTo below can show it.
            DependencyResolver.Get<IDialogLocator>()
                .Register<MainWindowViewModel, MainWindow>();

            IDialogService dialogService = DependencyResolver.Get<IDialogService>();
            MainWindowViewModel mainWindowViewModel = DependencyResolver.Get<MainWindowViewModel>();
            dialogService.NavigateTo(mainWindowViewModel);
            // The main window is up: the messages held until the interface loaded show now.
            EventManagerExtensions.UILoaded = true;
            // The sign-in dialog opens over the main window.
            dialogService.NavigateTo<IdentityServerLoginDialogViewModel>();
            
            // Args may be null, and FirstOrDefault gives null for an empty array, so the handler
            // can receive null; only the first argument is ever passed.
            DependencyResolver.Get<IUriHandler>().Handle(desktop.Args?.FirstOrDefault());
        }
        
        base.OnFrameworkInitializationCompleted();
    }

    public void SetMainWindow(MainWindow window)
    {
        // Outside a classic desktop lifetime this call does nothing.
        if (ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop)
            return;

        desktop.MainWindow = window;
    }
}
