/*
 * Holds the settings panel's values in reactive properties that the view binds to. Open reads the
 * stored configuration, the localization service's velocity unit and the video cache folder's disk
 * usage into those properties. The edit methods and commands change only these properties. Apply
 * then writes them to the configuration, the localization service and the data service inside
 * RunBusy, which also wraps clearing the video cache. `_storedUserAppDataDir` is the shared
 * baseline: it is the value compared to set IsUserAppDataDirChanged, and it is the folder that
 * Reset returns to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Video;
using Pelberia.Common;
using Pelberia.Common.Services;

namespace Pelberia.Baseball.Core.ViewModels;

/// <summary>
/// The settings panel (SettingsControl): the user's app data folder, the video cache folder and
/// its disk usage, the log files, the pitch velocity unit, the default video quality and clearing
/// the video cache on close. Choices are held here until Apply writes them; Cancel drops them.
/// The panel opens on the navigation's OpenSettings message.
/// </summary>
public sealed partial class SettingsViewModel : ViewModelBase
{
    /// <summary>
    /// Divides byte counts into GB: 1024³ = 1,073,741,824, so 5,368,709,120 bytes gives 5.0.
    /// </summary>
    private const double BytesInGb = 1024d * 1024d * 1024d;

    private readonly IConfigurationProvider _configuration;
    private readonly IVideoFolderManagement _videoFolderManagement;
    private readonly IDataService _dataService;
    private readonly IApplicationStateProvider _appState;
    private readonly ILocalizationService _localizationService;
    private readonly ILocalizationStateProvider _localizationState;
    private readonly INotificationService _notifications;

    /// <summary>
    /// The user's data folder as stored when the panel last opened or applied. It stays empty until
    /// Open runs, and Apply moves data away from it.
    /// </summary>
    private string _storedUserAppDataDir = string.Empty;

    [Reactive] public partial bool IsOpened { get; set; }
    [Reactive] public partial bool IsBusy { get; private set; }
    [Reactive] public partial string BusyMessage { get; private set; }
    [Reactive] public partial string UserAppDataDir { get; private set; }
    [Reactive] public partial bool IsUserAppDataDirChanged { get; private set; }
    [Reactive] public partial string VideoCachePath { get; private set; }
    [Reactive] public partial double VideoCacheFolderSize { get; private set; }
    [Reactive] public partial double AvailableDiskSpace { get; private set; }
    [Reactive] public partial double AvailableDiskSpaceRatio { get; private set; }
    [Reactive] public partial bool IsVideoCacheFolderLocationWarningVisible { get; private set; }
    [Reactive] public partial bool IsMph { get; set; }
    [Reactive] public partial bool IsKph { get; set; }
    [Reactive] public partial NamedModel<VideoQuality> SelectedVideoQuality { get; set; }
    [Reactive] public partial bool ClearVideoCacheOnClose { get; set; }

    public SettingsViewModel(IConfigurationProvider configuration, IVideoFolderManagement videoFolderManagement, IDataService dataService,
        IApplicationStateProvider appState, ILocalizationService localizationService, ILocalizationStateProvider localizationState,
        INotificationService notifications, INavigationStateProvider navigationState)
    {
        _configuration = configuration;
        _videoFolderManagement = videoFolderManagement;
        _dataService = dataService;
        _appState = appState;
        _localizationService = localizationService;
        _localizationState = localizationState;
        _notifications = notifications;

        // Open selects the entry whose Model matches the configured quality, so each enum value
        // needs an entry here. The display name is the enum member's name.
        VideoQualities = Enum.GetValues<VideoQuality>().Select(q => new NamedModel<VideoQuality>(q, q.ToString())).ToArray();

        ChooseVideoCachePathCommand = ReactiveCommandFactory.Create(() => { });
        // Returning to the baseline also clears IsUserAppDataDirChanged.
        ResetUserAppDataDirCommand = ReactiveCommandFactory.Create(() => SetUserAppDataDir(_storedUserAppDataDir));
        // Only shows the default folder and measures its drive; nothing is stored until Apply.
        ResetVideoCachePathCommand = ReactiveCommandFactory.CreateAsyncTask(() => SetVideoCachePath(_configuration.DefaultVideoCachePath));
        ClearVideoCachePathCommand = ReactiveCommandFactory.CreateAsyncTask(ClearVideoCache);
        OpenLogFilesFolderCommand = ReactiveCommandFactory.Create(() => OpenFolder(_configuration.LogsFolder));
        DeleteLogFilesCommand = ReactiveCommandFactory.CreateAsyncTask(DeleteLogFiles);
        ApplyCommand = ReactiveCommandFactory.CreateAsyncTask(Apply);
        // Closing is enough to drop edits, because the next Open reloads every field from the
        // stored settings.
        CancelCommand = ReactiveCommandFactory.Create(() => IsOpened = false);

        // Open is started without being awaited, so its exceptions are not observed here.
        navigationState.OpenSettings.Listen(this, () => _ = Open());
    }

    public IReadOnlyList<NamedModel<VideoQuality>> VideoQualities { get; }

    public ReactiveCommand<Unit> ChooseVideoCachePathCommand { get; }
    public ReactiveCommand<Unit> ResetUserAppDataDirCommand { get; }
    public ReactiveCommand<Unit> ResetVideoCachePathCommand { get; }
    public ReactiveCommand<Unit> ClearVideoCachePathCommand { get; }
    public ReactiveCommand<Unit> OpenLogFilesFolderCommand { get; }
    public ReactiveCommand<Unit> DeleteLogFilesCommand { get; }
    public ReactiveCommand<Unit> ApplyCommand { get; }
    public ReactiveCommand<Unit> CancelCommand { get; }

    /// <summary>
    /// Null while no user is signed in. Open then shows the shared AppDataDir, and Apply skips
    /// moving the data folder.
    /// </summary>
    private string? UserName => _appState.Current.User?.Username;

    /// <summary>
    /// Loads the stored settings into the panel and opens it.
    /// </summary>
    public async Task Open()
    {
        _storedUserAppDataDir = UserName is { } userName ? _configuration.GetUserAppDir(userName) : _configuration.AppDataDir;
        SetUserAppDataDir(_storedUserAppDataDir);
        var velocity = _localizationService.MeasureVelocity;
        // Exactly one of the two flags is true; any unit other than KPH is shown as MPH.
        IsKph = velocity == MeasureVelocity.KPH;
        IsMph = !IsKph;
        // First throws InvalidOperationException if the configured quality matches no entry.
        SelectedVideoQuality = VideoQualities.First(q => q.Model == _configuration.DefaultVideoQuality);
        ClearVideoCacheOnClose = _configuration.ClearVideoCacheOnClose;
        // The panel opens before the folder size is read, so it shows while disk usage loads.
        IsOpened = true;
        await SetVideoCachePath(_configuration.VideoCacheFolder);
    }

    /// <summary>
    /// Only changes the shown folder and the changed flag; Apply copies the data there.
    /// </summary>
    public Task SelectUserAppDataDir(string? folder)
    {
        // A cancelled folder dialog gives no folder and keeps the current choice.
        if (!string.IsNullOrEmpty(folder))
        {
            SetUserAppDataDir(folder);
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// A video cache folder must be a rooted local path that can be written to; otherwise the
    /// location warning shows and the folder is refused.
    /// </summary>
    public Task<bool> CanSetVideoCacheFolder(string folder)
    {
        var canSet = false;
        try
        {
            // A relative path such as "Cache" and a share path starting with \\ are refused before
            // any disk access. A path such as "D:\Cache" goes on to the write probe.
            if (Path.IsPathRooted(folder) && !folder.StartsWith(@"\\", StringComparison.Ordinal))
            {
                // The folder is created if it is missing, and it stays created even when the probe
                // below then fails.
                Directory.CreateDirectory(folder);
                // Writes and deletes an empty file with a random name to prove the folder can be
                // written to.
                var probe = Path.Combine(folder, Path.GetRandomFileName());
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                canSet = true;
            }
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or NotSupportedException or ArgumentException)
        {
        }

        // SetVideoCachePath hides this warning again once a folder is taken.
        IsVideoCacheFolderLocationWarningVisible = !canSet;
        return Task.FromResult(canSet);
    }

    /// <summary>
    /// Does not run the CanSetVideoCacheFolder check itself, and the disk usage update is not
    /// awaited.
    /// </summary>
    public void TrySetVideoCacheFolder(string folder) => _ = SetVideoCachePath(folder);

    private void SetUserAppDataDir(string folder)
    {
        UserAppDataDir = folder;
        // The comparison is ordinal, so "C:\Data" and "c:\data" count as a change.
        IsUserAppDataDirChanged = !string.Equals(folder, _storedUserAppDataDir, StringComparison.Ordinal);
    }

    private async Task SetVideoCachePath(string folder)
    {
        VideoCachePath = folder;
        IsVideoCacheFolderLocationWarningVisible = false;
        await UpdateDiskUsage();
    }

    /// <summary>
    /// The cache size is that of the folder in use; the free space and its share of the drive are
    /// those of the drive the chosen folder is on. Sizes are in GB with two decimals.
    /// </summary>
    private async Task UpdateDiskUsage()
    {
        // Rounded to two decimals: 1,610,612,736 bytes gives 1.5.
        VideoCacheFolderSize = Math.Round(await _videoFolderManagement.GetVideoFolderSizeAsync() / BytesInGb, 2);
        try
        {
            // GetFullPath resolves a relative path, and GetPathRoot gives its drive, such as
            // "C:\". An empty path throws ArgumentException and ends in the zeros below.
            var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(VideoCachePath))!);
            AvailableDiskSpace = Math.Round(drive.AvailableFreeSpace / BytesInGb, 2);
            // A fraction from 0 to 1, not rounded: 100 GB free of 500 GB gives 0.2. A drive
            // reporting zero size gives 0 instead of dividing by zero.
            AvailableDiskSpaceRatio = drive.TotalSize > 0 ? (double)drive.AvailableFreeSpace / drive.TotalSize : 0;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException)
        {
            // The drive could not be read, so both values show as zero.
            AvailableDiskSpace = 0;
            AvailableDiskSpaceRatio = 0;
        }
    }

    private async Task ClearVideoCache()
    {
        await RunBusy(Master.Clear, async () =>
        {
            try
            {
                // Only an IOException shows the message. Other exceptions leave RunBusy with
                // IsBusy reset and skip the size refresh.
                await _videoFolderManagement.DeleteVideoFilesAsync(DeleteVideoCacheMode.All);
            }
            catch (IOException)
            {
                await _notifications.ShowMessage(Master.CannotDeleteFolder, Errors.ErrorHeader, MessageButtons.OK, MessageIcon.Error);
            }
            // Runs after both outcomes, so a partly deleted cache shows its new size.
            await UpdateDiskUsage();
        });
    }

    private async Task DeleteLogFiles()
    {
        // Only a result of true goes on; false or null returns without deleting anything.
        if (await _notifications.ShowMessage(Master.WarningDeleteLogs, Master.DeleteLogs, MessageButtons.OKCancel, MessageIcon.Warning) != true)
        {
            return;
        }

        // The log the app is writing now stays: it is in use.
        foreach (var file in Directory.Exists(_configuration.LogsFolder) ? Directory.GetFiles(_configuration.LogsFolder) : [])
        {
            // Each file is deleted on its own, so a file that fails is skipped and the rest are
            // still removed. A missing logs folder gives an empty sequence.
            try
            {
                File.Delete(file);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
            }
        }
    }

    private static void OpenFolder(string folder)
    {
        // Ensures the folder exists for the shell to open. UseShellExecute lets the operating
        // system open a folder path instead of trying to run it as a program.
        Directory.CreateDirectory(folder);
        Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
    }

    /// <summary>
    /// Writes the panel's choices: the velocity unit (also stored for the user), the video
    /// quality, clearing on close, the video cache folder (used from the next start) and the
    /// user's app data folder, whose offline database is copied there and switched to first.
    /// </summary>
    private async Task Apply()
    {
        await RunBusy(Master.Apply, async () =>
        {
            var velocity = IsKph ? MeasureVelocity.KPH : MeasureVelocity.MPH;
            // The change message and the per-user store are touched only when the unit really
            // changed.
            if (velocity != _localizationService.MeasureVelocity)
            {
                _localizationService.MeasureVelocity = velocity;
                _localizationState.CurrentMeasureVelocityChanged.Send();
                if (_appState.Current.User is { } user)
                {
                    await _dataService.VelocityUnitsConfiguration.SetUserStoredVelocityUnit(user, velocity);
                }
            }

            // These two settings are written on every Apply, changed or not.
            _configuration.DefaultVideoQuality = SelectedVideoQuality.Model;
            _configuration.ClearVideoCacheOnClose = ClearVideoCacheOnClose;

            // Ordinal comparison; the notice shows only when the folder differs from the stored
            // one.
            if (!string.Equals(VideoCachePath, _configuration.VideoCacheFolder, StringComparison.Ordinal))
            {
                _configuration.VideoCacheFolder = VideoCachePath;
                await _notifications.ShowMessage(Master.VideoCacheFolderChanged, Master.VideoCacheFolder);
            }

            // The data is copied and the new folder saved before the switch, and the old folder is
            // deleted only after it. If a step throws, the steps after it do not run, and the
            // exception also skips closing the panel.
            if (IsUserAppDataDirChanged && UserName is { } userName)
            {
                BusyMessage = Master.Copying;
                // Captured before the baseline moves, because the cleanup below needs the old
                // folder.
                var oldDir = _storedUserAppDataDir;
                await _dataService.Offline.CopyOfflineDatabase(UserAppDataDir);
                await _configuration.CopyUploadState(userName, UserAppDataDir);
                _configuration.SaveUserAppDir(userName, UserAppDataDir);
                await _dataService.Offline.SwitchOfflineDatabase(UserAppDataDir);
                await _dataService.Offline.DeleteOfflineDatabase(oldDir);
                await _configuration.DeleteUploadState(userName, oldDir);
                _configuration.CleanupUserAppDir(userName, oldDir);
                // The new folder becomes the baseline, so SetUserAppDataDir sets
                // IsUserAppDataDirChanged back to false.
                _storedUserAppDataDir = UserAppDataDir;
                SetUserAppDataDir(UserAppDataDir);
            }
        });

        // Reached only when the work finished without an exception.
        IsOpened = false;
    }

    /// <summary>
    /// The finally block clears IsBusy even when the work throws. BusyMessage keeps its last text.
    /// </summary>
    private async Task RunBusy(string message, Func<Task> work)
    {
        BusyMessage = message;
        IsBusy = true;
        try
        {
            await work();
        }
        finally
        {
            IsBusy = false;
        }
    }
}
