/*
 * Opens the app's modal windows over the main window and returns what the user chose. Dialogs that
 * yield a value are created and shown inside Dispatcher.UIThread.InvokeAsync at MaxValue priority,
 * so callers on any thread get a task that completes with the dialog's result. When the user does
 * not confirm, the caller's own values or a default come back. The invite flow chains two dialogs
 * and opens account creation only when the first one asks for it. On macOS, dialogs shown through
 * the private ShowDialog helper are centred on the screen each time they are activated.
 */
namespace Pelberia.VideoExpress.Services;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Pelberia.Common;
using Pelberia.VideoExpress.App.Views;
using Pelberia.VideoExpress.Core;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;

public sealed class AppWindowManager : IAppWindowManager
{
    /// <summary>
    /// Used only to create the rip directory the user confirms.
    /// </summary>
    private readonly IFileService _fileService;

    public AppWindowManager(IFileService fileService) =>
        _fileService = fileService ?? throw new System.ArgumentNullException(nameof(fileService));

    /// <summary>
    /// Open the activate film exchange invite window
    /// </summary>
    public async void OpenActivateFilmExchangeInvite()
    {
        var window = new ActivateFilmExchangeWindow();
        var viewModel = new ActivateFilmExchangeInviteViewModel();
        window.DataContext = viewModel;
        await window.ShowDialog(Avalonia.Application.Current.MainWindow());
        var result = window.DialogResult;

        // Show the account creation?
        if(result?.ShowCreate == true)
        {
            var createAccountWindow = new CreateAccountWindow();
            // The access code and leagues returned by the invite dialog seed the account form.
            var createAccountViewModel = new CreateAccountViewModel(result.AccessCode, 
                result.Leagues);
            createAccountWindow.DataContext = createAccountViewModel;
            await createAccountWindow.ShowDialog(Avalonia.Application.Current.MainWindow());
        }
    }

    /// <summary>
    /// Open the attach film exchange invite window
    /// </summary>
    public async void OpenAttachFilmExchangeInvite()
    {
        var window = new AttachFilmExchangeWindow();
        var viewModel = new AttachFilmExchangeInviteViewModel();
        window.DataContext = viewModel;
        await window.ShowDialog(Avalonia.Application.Current.MainWindow());
    }

    public Task<(bool changed, string directoy)> ShowChangeRipDirectoryDialog(bool ripOn,
        string ripDirectory)
    {
        return Dispatcher.UIThread.InvokeAsync(async () =>
        {
            var window = new ChangeRipDirectoryWindow(ripOn, ripDirectory);
            // Any result other than true returns the incoming values unchanged.
            if((await window.ShowDialog<bool>(Avalonia.Application.Current.MainWindow())))
            {
                if(!string.IsNullOrEmpty(window.RipDirectory))
                {
                    // The confirmed directory is created before its path is returned; an empty
                    // path skips creation but is still returned.
                    _fileService.CreateDirectory(window.RipDirectory);
                }
                return (window.RipOn, window.RipDirectory);
            }
            else
            {
                return (ripOn, ripDirectory);
            }
        }, DispatcherPriority.MaxValue);
    }

    public Task<TimeZoneInfo?> ShowChangeTimeZoneDialog(IEnumerable<TimeZoneInfo> timeZones, 
        TimeZoneInfo selectedTimeZone)
    {
        return Dispatcher.UIThread.InvokeAsync(async () =>
        {
            var window = new ChangeTimeZoneWindow(timeZones, selectedTimeZone);
            if ((await window.ShowDialog<bool>(Avalonia.Application.Current.MainWindow())) == true)
            {
                return window.SelectedTimeZone;
            }
            return null;
        }, DispatcherPriority.MaxValue);
    }

    public async Task<Sport> ShowSportSelectionDialog(IEnumerable<Sport> sports, Sport defaultSelectedSport)
    {
        // Closing the dialog without a choice keeps the default sport.
        var sport = await Dispatcher.UIThread.InvokeAsync(() =>
        {
            var window = new SportSelectionWindow(sports, defaultSelectedSport);
            return window.ShowDialog<Sport?>(Avalonia.Application.Current.MainWindow());
        }, DispatcherPriority.MaxValue);
        return sport ?? defaultSelectedSport;
    }

    public Task ShowAbout() => ShowDialog<AboutWindow>();

    /// <summary>
    /// Activate main window
    /// </summary>
    public Task ActivateMainWindow(bool force) =>
        ViewModelBase.EnsureInvokeOnUI(() =>
        {
            Window? mainWindow = Avalonia.Application.Current.MainWindow();
            mainWindow.Activate();
            if(force)
            {
                // Switching Topmost on and back off lifts the window above others without leaving
                // it pinned on top.
                mainWindow.Topmost = true;
                mainWindow.Topmost = false;
            }
        });

    private Task ShowDialog<TWindow>() where TWindow : Window, new()
    {
        var window = new TWindow();
        return ShowDialog(window);
    }

    private Task ShowDialog(Window window)
    {
        // On macOS there is a problem for now were windows are not placed in the center
        // of the parent window, so we need place them in the center of the screen
        if(RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            // The handler is attached before the dialog is shown, so the first activation already
            // recentres; it stays attached and recentres on every later activation.
            window.Activated += delegate { window.CenterOnScreen(); };
        }
        return ViewModelBase.EnsureInvokeOnUI(() => 
        { 
            // The dialog's task is not awaited here, so the returned task does not wait for the
            // window to close.
            window.ShowDialog(Avalonia.Application.Current.MainWindow());
        });
    }
}
