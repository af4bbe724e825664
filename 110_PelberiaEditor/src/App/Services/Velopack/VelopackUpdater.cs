/*
 * Implements IUpdater over Velopack's UpdateManager, pointed at the update URL from the app
 * settings. CheckForUpdate stores the found update in _newVersion, which DownloadUpdate and
 * ApplyUpdateAndWaitForRestart then use, so the check must come first. A download reports
 * whole-percent progress through UpdateProgressChanged and ends with one UpdateCompleted unless a
 * restart is already pending. CancelUpdate cancels the token the download runs under.
 */
using Serilog;
using Pelberia.Editor.Avalonia.Win.Services.Velopack;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using Velopack;
using Velopack.Sources;

namespace Pelberia.Editor.App.Services.Velopack
{
    public class VelopackUpdater : IUpdater
    {
        /// <summary>
        /// Null when the setting is empty or missing, which makes IsDeployed false.
        /// </summary>
        protected readonly UpdateManager UpdateManager;
        private CancellationTokenSource _cancellationTokenSource;
        private UpdateInfo _newVersion;

        public VelopackUpdater()
        {
            var appConfigUpdateUrl = ConfigurationManager.AppSettings["AppConfig.UpdateUrl"];
            if (!string.IsNullOrEmpty(appConfigUpdateUrl))
            {
                // Packages are fetched from the packages folder below the configured URL.
                UpdateManager = new UpdateManager(new HeadAwareSimpleWebSource(appConfigUpdateUrl + "/packages/"));
            }
        }

        public bool IsDeployed => UpdateManager?.IsInstalled ?? false;

        public async Task<bool> CheckForUpdate()
        {
            try
            {
                if (!IsDeployed)
                {
                    return false;
                }

                var update = await UpdateManager
                    .CheckForUpdatesAsync()
                    // === Unblocks UI thread because on start up it seems to deadlock on main UI thread?!? ===
                    .ConfigureAwait(false);
                // Null when no newer version exists, which is what makes the result false.
                _newVersion = update;
                return _newVersion is not null;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Failed to check for updates via Velopack");
                throw;
            }
        }

        public event EventHandler<UpdateProgressChangedEventArgs> UpdateProgressChanged;
        public event AsyncCompletedEventHandler UpdateCompleted;

        public async Task DownloadUpdate()
        {
            if (UpdateManager.UpdatePendingRestart != null)
            {
                // === Update has taken place, no procceding with download ===
                Log.Information("Pending restart detected, skipping download");
                return;
            }

            // Cancels and disposes any earlier download's token source first, so only the newest
            // download can be cancelled.
            CancelUpdate();
            _cancellationTokenSource = new CancellationTokenSource();

            try
            {
                await UpdateManager.DownloadUpdatesAsync(_newVersion, Progress, _cancellationTokenSource.Token);
                UpdateCompleted?.Invoke(this, new AsyncCompletedEventArgs(null, false, null));
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Failed to download updates via Velopack");
                // CancelUpdate nulls the token source, so a download cancelled midway finds null
                // here and reports Cancelled as true; a failure with the source still in place
                // reports false.
                UpdateCompleted?.Invoke(this,
                    new AsyncCompletedEventArgs(ex, _cancellationTokenSource?.IsCancellationRequested ?? true, null));
            }
        }

        public void ApplyUpdateAndWaitForRestart()
        {
            UpdateManager.WaitExitThenApplyUpdates(_newVersion);
        }

        public void CancelUpdate()
        {
            // === Cancel current running download ===
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            // Cleared so a later call, and the catch in DownloadUpdate, see no source.
            _cancellationTokenSource = null;
        }

        /// <summary>
        /// Called by Velopack with a whole percent; for example, 42 becomes progress 42 with the
        /// status "42% downloaded...".
        /// </summary>
        private void Progress(int progress)
        {
            UpdateProgressChanged?.Invoke(this,
                new UpdateProgressChangedEventArgs(progress, $"{progress}% downloaded..."));
        }
    }
}
