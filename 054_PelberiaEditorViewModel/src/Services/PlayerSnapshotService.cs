/*
 * Takes a player snapshot whenever a SnapshotPlayerEvent arrives and sends the image bytes either
 * to the clipboard or to a file the user picks in a save dialog. The player provides the bytes
 * through a function registered with RegisterPlayerControl. The event subscription is made in the
 * constructor and released on Dispose. For files, the dialog opens in the folder used last, which
 * is stored in settings; it falls back to the user's pictures folder when that folder is not set
 * or no longer exists.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Services;

public sealed class PlayerSnapshotService : IDisposable
{
    private readonly IClipboardProvider _clipboardProvider;
    private readonly IDialogService _dialogService;
    private readonly IFileSystemHelper _fileSystemHelper;
    private readonly IStorageLocator _storageLocator;
    private readonly ISettings _settings;

    private readonly CompositeDisposable _disposables = new();
    /// <summary>
    /// Holds the latest registered capture function, and a new registration replaces the old one.
    /// It must be registered before any snapshot event arrives, because DoSnapshot calls it
    /// directly.
    /// </summary>
    private Func<Task<byte[]>> _snapshotFunc;

    public PlayerSnapshotService(IEventManager eventManager, IClipboardProvider clipboardProvider, IDialogService dialogService, IFileSystemHelper fileSystemHelper, IStorageLocator storageLocator, ISettings settings)
    {
        _clipboardProvider = clipboardProvider;
        _dialogService = dialogService;
        _fileSystemHelper = fileSystemHelper;
        _storageLocator = storageLocator;
        _settings = settings;

        eventManager.GetEvent<SnapshotPlayerEvent>()
            .SubscribeAsync(args => DoSnapshot(args.Target))
            .DisposeWith(_disposables);
    }

    public void RegisterPlayerControl(Func<Task<byte[]>> snapshotFunc)
    {
        _snapshotFunc = snapshotFunc;
    }

    private async Task DoSnapshot(SnapshotTarget target)
    {
        var data = await _snapshotFunc();
        // Null bytes mean nothing was captured, so neither target is used.
        if (data != null)
        {
            switch (target)
            {
                case SnapshotTarget.Clipboard:
                    SaveToClipboard(data);
                    break;

                case SnapshotTarget.File:
                    await SaveToFile(data);
                    break;

                // A SnapshotTarget value other than Clipboard or File throws here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(target), target, null);
            }
        }
    }

    private async Task SaveToFile(byte[] data)
    {
        const string pattern = "*.png";

        var defaultFolder = GetDefaultFolder();
        // The folder is passed to the dialog separately, so only the file-name part of the
        // helper's result is offered as the default name.
        var defaultFileNameOnly = Path.GetFileName(_fileSystemHelper.GetUniqueFileName(defaultFolder, "snapshot.png"));

        var fileInfo = await _dialogService.SaveFileDialogAsync(
            new[]
            {
                $"Image Files({pattern})|{pattern}", "All Files(*.*)|*.*"
            },
            defaultFileNameOnly,
            ".png",
            defaultFolder);

        // A null result from the dialog writes nothing and leaves the stored folder unchanged.
        if (fileInfo != null)
        {
            // The folder is stored before the write, so it is remembered even if writing the file
            // fails.
            SetDefaultFolder(fileInfo.DirectoryName);

            // A write failure is logged and shown to the user in a message box; it is not rethrown
            // to the event subscription.
            try
            {
                await File.WriteAllBytesAsync(fileInfo.FullName, data);
            }
            catch (Exception x)
            {
                Log.Warning(x, "Snapshot write failed");
                _dialogService.MessageBox("Snapshot write error", @"There was an error writing snapshot to the selected file. Try again with a different file.");
            }
        }
    }

    private void SaveToClipboard(byte[] data)
    {
        _clipboardProvider.SetClipboardImage(data);
    }

    private string GetDefaultFolder()
    {
        // The stored folder is used only when the setting is present and that directory still
        // exists.
        return _settings.TryGetValue<string>(global::Pelberia.Editor.Model.Constants.Storage.ConfigurationSnapshotFolder, out var folder) && _fileSystemHelper.DirectoryExists(folder)
           ? folder
           : _storageLocator.GetMyPictures();
    }

    private void SetDefaultFolder(string folder)
    {
        _settings.Set(global::Pelberia.Editor.Model.Constants.Storage.ConfigurationSnapshotFolder, folder);
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }
}
