/*
 * Reads an exported edit file in two independent ways, each opening its own EditFileReader.
 * LoadEdit strips identities from the stored edit and clips, wraps them in a read-only snapshot
 * and asks the app to open it once initialized. ImportMedia walks the bundled assets and picks a
 * local destination folder for each by its type. It checks that the path stays inside that folder
 * with CombineWithinFolder, then writes it with ExtractAsset, which skips existing files and
 * always disposes the asset stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client.Data.Composition;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Content.Export;

public class ContentImportService : IContentImportService
{
    private readonly IEventManager _eventManager;
    private readonly IStorageLocator _storageLocator;
    /// <summary>
    /// Creates path builders: Create(true) gives the permanent store and Create(false) the clip
    /// store used for HLS assets.
    /// </summary>
    private readonly ILocalStoragePathBuilderFactory _assetLocator;

    public ContentImportService(IEventManager eventManager, IStorageLocator storageLocator, ILocalStoragePathBuilderFactory assetLocator)
    {
        this._eventManager = eventManager;
        this._storageLocator = storageLocator;
        this._assetLocator = assetLocator;
    }

    public void LoadEdit(string pathToEdit)
    {
        var file = new EditFileReader(pathToEdit);
        var content = file.GetEdit();

        var edit = content.Edit;
        // Ids and the owning user are cleared so the imported edit carries no identity from the
        // exported copy.
        edit.Id = null;
        edit.User = null;

        content.Clips.ForEach(c =>
        {
            // Each clip loses its id and its back-reference to the edit, and its text overlay its
            // id and clip link, in the same way.
            c.CustomerClip.Id = null;
            c.CustomerClip.Edit = null;
            if (c.TextOverlay != null)
            {
                c.TextOverlay.Clip = null;
                c.TextOverlay.Id = null;
            }

            if (c.Tags != null)
            {
                c.Tags.ForEach(t =>
                {
                    // Tags are migrated in place; the result of TryMigrate is not checked.
                    t.TryMigrate();
                });
            }
        });

        var playlistType = content.PlaylistType;
        // The playlist type is marked read-only, snapshot and transient before the state is handed
        // over.
        playlistType.IsReadOnly = true;
        playlistType.IsSnapshot = true;
        playlistType.IsTransient = true;

        var editState = new EditImportReference
        {
            Title = edit.Title,
            Edit = new CustomerEditState(edit),
            Clips = content.Clips.Select(c => (CustomerClipState)new CustomerClipState(c).Clone(true)), 
            PlaylistType = playlistType,
            ImportFilePath = pathToEdit,
        };

        // The event is held back until the app has initialized, so LoadEdit can run during
        // startup.
        _eventManager.RaiseWhenAppInitialized<OpenEditEvent, OpenEditEventArgs>(new OpenEditEventArgs(editState, null, PanelPlacement.OnDemandLeftPanel, true, false));
    }

    public async Task ImportMedia(string pathToEdit)
    {
        var file = new EditFileReader(pathToEdit);

        var readAssets = file.GetContent();

        foreach (var (asset, dataReader) in readAssets)
        {
            // Assets that are neither a MediaFile nor a TextOverlayImage are not handled here.
            switch (asset)
            {
                case MediaFile mf:
                    await ImportMediaFile(dataReader, mf);
                    break;
                case TextOverlayImage toi:
                    ImportTextOverlayImage(dataReader, toi);
                    break;
            }
        }
    }

    private void ImportTextOverlayImage(Stream dataReader, TextOverlayImage asset)
    {
        var destPath = CombineWithinFolder(_storageLocator.ImageCache, asset.RelativePath);
        ExtractAsset(dataReader, destPath);
    }

    private async Task ImportMediaFile(Stream dataReader, MediaFile mf)
    {
        // Content types other than the listed image, video and HLS values fall through without any
        // action.
        switch ((MediaContentType)mf.ContentType)
        {
            case MediaContentType.IMG:
            {
                var destPath = CombineWithinFolder(_storageLocator.ImageCache, mf.RelativePath);
                ExtractAsset(dataReader, destPath);
                break;
            }
            case MediaContentType.HD_VID:
            case MediaContentType.SD_VID:
            {
                var destPath = CombineWithinFolder(_storageLocator.LocalVideoCache, mf.RelativePath);
                ExtractAsset(dataReader, destPath);
                break;
            }
            case MediaContentType.HLS:
            case MediaContentType.HLS2:
            {
                // The asset id is the first path segment: with '/' as separator, "abc/seg1.ts"
                // gives "abc"; a path with no separator makes IndexOf return -1 and Substring
                // throw.
                var assetId = mf.RelativePath.Substring(0, mf.RelativePath.IndexOf(Path.DirectorySeparatorChar));
                var permanentStorePathBuilder = _assetLocator.Create(true);

                // If the asset already has a folder in the permanent store, its files join it
                // there; otherwise the clip-store folder is created first and used.
                if (Directory.Exists(permanentStorePathBuilder.GetPath(assetId)))
                {
                    await ImportHlsMedia(dataReader, mf, permanentStorePathBuilder);
                }
                else
                {
                    var clipStorePathBuilder = _assetLocator.Create(false);
                    IOHelper.EnsureDirectoryExists(clipStorePathBuilder.GetPath(assetId));
                    await ImportHlsMedia(dataReader, mf, clipStorePathBuilder);
                }

                break;
            }
        }
    }

    private async Task ImportHlsMedia(Stream dataReader, MediaFile mf, ILocalStoragePathBuilder permanentStorePathBuilder)
    {
        // The relative path already starts with the asset id, so it is combined with the store
        // root, not the asset folder.
        var destPath = CombineWithinFolder(permanentStorePathBuilder.GetRootPath(), mf.RelativePath);
        ExtractAsset(dataReader, destPath);
    }

    /// <summary>
    /// Returns the combined path only if its full form lies under the base folder, else null; with
    /// base "/cache", "../etc/x" resolves to "/etc/x", which lacks the "/cache/" prefix, so it is
    /// null. A null or empty base resolves against the current directory.
    /// </summary>
    private static string CombineWithinFolder(string baseFolder, string relativePath)
    {
        var combined = Path.Combine(baseFolder ?? string.Empty, relativePath);
        var baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
        var prefix = Path.EndsInDirectorySeparator(baseFull) ? baseFull : baseFull + Path.DirectorySeparatorChar;
        return Path.GetFullPath(combined).StartsWith(prefix, StringComparison.Ordinal) ? combined : null;
    }

    private void ExtractAsset(Stream fileStream, string destPath)
    {
        try
        {
            // A null path means the asset would land outside its folder; an existing file is kept
            // rather than overwritten. The finally block still disposes the stream.
            if (destPath == null || File.Exists(destPath))
            {
                return;
            }
            
            IOHelper.EnsureDirectoryExists(destPath);

            var output = File.Create(destPath, 4096, FileOptions.RandomAccess);
            try
            {
                using (output)
                {
                    fileStream.CopyTo(output);
                }
            }
            catch
            {
                // A partly written file is removed so that a later import extracts it again.
                File.Delete(destPath);
                // The original exception is rethrown after the partial file is deleted.
                throw;
            }
        }
        finally
        {
            // Runs on every path, including early returns, so this method owns the stream it is
            // given.
            fileStream?.Dispose();
        }
    }
}
