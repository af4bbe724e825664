using System;
using System.Threading.Tasks;
using Avalonia.Threading;
using Serilog;
using Pelberia.Editor.App.Dialogs;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.App.Services;

/// <summary>
/// Keeps the installed copy up to date through the updater: checks, downloads the new release with
/// the progress dialog (which can cancel it), then applies it once the application quits.
/// A copy that was not installed by the updater never finds an update.
/// </summary>
public class UpdateService(IUpdater updater, IApplication application, IDialogService dialogService, IDependencyInjectionContainer container)
{
    /// <summary>
    /// Checks once in the background at start.
    /// </summary>
    public void Start() => CheckForUpdatesInBackground();

    public void CheckForUpdates() => _ = CheckAndUpdate();

    public void CheckForUpdatesInBackground() => Task.Run(CheckAndUpdate);

    private async Task CheckAndUpdate()
    {
        try
        {
            if (!await updater.CheckForUpdate())
            {
                return;
            }

            var dialog = container.CreateInstance<UpdateProgressDialogViewModel>(updater);
            Dispatcher.UIThread.Post(() => _ = dialogService.NavigateToAsync(dialog));
            await updater.DownloadUpdate();

            // False when the user cancelled the download; a failed download throws here.
            if (await dialog.TcsResult.Task)
            {
                updater.ApplyUpdateAndWaitForRestart();
                application.Quit();
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Failed to update the application");
        }
    }
}
