/*
 * Reads an edit package through EditFileReader in two independent entry points, each opening its
 * own reader. LoadEdit takes the edit and its clips, clears their ids, owner and back-references,
 * and raises an open-edit event carrying an import reference. ImportMedia copies each packaged
 * asset stream into a local image, video or HLS location. Destination paths go through
 * CombineWithin, which yields null for paths outside the chosen root. ExtractAsset then skips null
 * or existing targets and always disposes the stream.
 */
namespace Pelberia.Editor.Infrastructure.Services.Content.Import;

using System;
using System.IO;
using System.Threading.Tasks;
using Pelberia.Client.Media.Core.Lookup;
using Pelberia.Client.Data.Composition;
using Pelberia.Data;
using Pelberia.Editor.Services.Content.Export;
using Pelberia.Editor.Services.Content.Interfaces;
using Events;
using Extensions;
using Pelberia.Editor.Services.Interfaces;
using LanvaLix.Editor;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Extensions;

public class ContentImportService : IContentImportService
{
    private readonly IEventManager _eventManager;
    private readonly IStorageLocator _storageLocator;
    /// <summary>
    /// Create() gives the builder whose location is checked for an existing HLS copy; Create(false)
    /// gives the builder used when no copy is found there.
    /// </summary>
    private readonly ILocalStoragePathBuilderFactory _assetLocator;

    public ContentImportService(IEventManager eventManager, IStorageLocator storageLocator, ILocalStoragePathBuilderFactory assetLocator)
    {
        _eventManager = eventManager;
        _storageLocator = storageLocator;
        _assetLocator = assetLocator;
    }

    /// <summary>
    /// The edit's id, user and both sharing lists are reset, and each clip loses its id and its
    /// edit and overlay links, so the imported objects hold no reference to their source identity
    /// or owner.
    /// </summary>
    public void LoadEdit(string pathToEdit)
    {
        var reader = new EditFileReader(pathToEdit);
        var index = reader.GetEdit();

        CustomerEdit edit = index.Edit;

        edit.Id = null;
        edit.User = null;
        edit.SharedWithUsersReadOnly = new();
        edit.SharedWithUsersReadWrite = new();

        // A null TextOverlay or null Tags list is skipped; tags are migrated in place on the
        // index's own objects.
        index.Clips.ForEach(c =>
        {
            c.CustomerClip.Id = null;
            c.CustomerClip.Edit = null;
            if(c.TextOverlay != null)
            {
                c.TextOverlay.Clip = null;
                c.TextOverlay.Id = null;
            }
            c.Tags?.ForEach(t =>
            {
                t.TryMigrate();
            });
        });

        // The playlist type from the index is mutated directly and flagged read-only, snapshot and
        // transient.
        var playlistType = index.PlaylistType;
        playlistType.IsReadOnly = true;
        playlistType.IsSnapshot = true;
        playlistType.IsTransient = true;

        // Clips is a deferred Select, so every enumeration of the reference builds fresh cloned
        // clip states from the index's clips.
        var editImportReference = new EditImportReference
        {
            Title = edit.Title,
            Edit = new CustomerEditState(edit),
            Clips = index.Clips.Select(c => new CustomerClipState(c).Clone()),
            PlaylistType = playlistType,
            ImportFilePath = pathToEdit
        };

        _eventManager.RaiseWhenAppInitialized<OpenEditEvent, OpenEditEventArgs>(new OpenEditEventArgs(editImportReference));
    }

    /// <summary>
    /// Assets are handled one at a time in reader order; only MediaFile and TextOverlayImage
    /// entries are extracted, and any other kind is passed over.
    /// </summary>
    public async Task ImportMedia(string pathToEdit)
    {
        var reader = new EditFileReader(pathToEdit);

        foreach (var asset in reader.GetContent())
        {
            switch (asset.file)
            {
                case MediaFile mf:
                    await ImportMediaFile(asset.stream, mf);
                    break;
                case TextOverlayImage tof:
                    ImportTextOverlayImage(asset.stream, tof);
                    break;
                default:
                    continue;
            }
        }
    }

    private void ImportTextOverlayImage(Stream dataReader, TextOverlayImage asset)
    {
        // A relative path that resolves outside the image cache gives null, which ExtractAsset
        // treats as nothing to do.
        var destPath = CombineWithin(_storageLocator.ImageCache, asset.RelativePath);
        ExtractAsset(dataReader, destPath);
    }

    /// <summary>
    /// Both paths are normalised with GetFullPath so ".." segments are resolved before comparing,
    /// and the trailing separator stops a sibling such as "cache2" from matching root "cache". For
    /// root "/data/cache" and "../x", full is "/data/x", which lacks the "/data/cache/" prefix, so
    /// null comes back. An absolute relativePath replaces the root in Path.Combine and passes only
    /// if it lies inside it. The comparison is ordinal and case-sensitive.
    /// </summary>
    private static string CombineWithin(string root, string relativePath)
    {
        var rootFull = Path.GetFullPath(root);
        var full = Path.GetFullPath(Path.Combine(rootFull, relativePath));
        var prefix = rootFull.EndsWith(Path.DirectorySeparatorChar) ? rootFull : rootFull + Path.DirectorySeparatorChar;
        return full.StartsWith(prefix, StringComparison.Ordinal) ? full : null;
    }

    private async Task ImportMediaFile(Stream dataReader, MediaFile mf)
    {
        // ContentType values outside the listed cases match no branch, so their stream is not
        // extracted here.
        switch((MediaContentType)mf.ContentType)
        {
            case MediaContentType.Thumbnail:
                var destPath = CombineWithin(_storageLocator.ImageCache, mf.RelativePath);
                ExtractAsset(dataReader, destPath);
                break;

            case MediaContentType.RawVideo:
            case MediaContentType.UnplayableVideo:
                destPath = CombineWithin(_storageLocator.LocalVideoCache, mf.RelativePath);
                ExtractAsset(dataReader, destPath);
                break;

            case MediaContentType.VooplayCompatibleVideo:
            case MediaContentType.VooplayStream:
                // The HLS file id is the first segment of the relative path, so "abc/seg1.ts"
                // gives "abc" where '/' is the separator. A path with no separator makes IndexOf
                // return -1, and the range then throws ArgumentOutOfRangeException.
                var hlsFileId = mf.RelativePath[..mf.RelativePath.IndexOf(Path.DirectorySeparatorChar)];
                var cacheBuilder = _assetLocator.Create();

                // If the file is already in cache, don't overwrite it.
                if(Directory.Exists(cacheBuilder.GetPath(hlsFileId)))
                {
                    // The target is that builder's root plus the full relative path, and
                    // ExtractAsset skips files that already exist there.
                    await ImportHlsMedia(dataReader, mf, cacheBuilder);
                    break;
                }

                // The file id's directory in the permanent store is ensured before any segment is
                // written into it.
                var permanentStorePathBuilder = _assetLocator.Create(false);
                IOHelper.EnsureDirectoryExists(permanentStorePathBuilder.GetPath(hlsFileId));

                await ImportHlsMedia(dataReader, mf, permanentStorePathBuilder);
                break;
        }
    }

    /// <summary>
    /// This receives whichever builder ImportMediaFile chose, not only the permanent one.
    /// </summary>
    private async Task ImportHlsMedia(Stream dataReader, MediaFile mf, ILocalStoragePathBuilder permanentStorePathBuilder)
    {
        var destPath = CombineWithin(permanentStorePathBuilder.GetRootPath(), mf.RelativePath);
        ExtractAsset(dataReader, destPath);
    }

    /// <summary>
    /// This method owns the stream and disposes it in finally on every path, including the early
    /// return. An existing file is never overwritten. If the copy fails, the partial file is
    /// deleted and the error rethrown.
    /// </summary>
    private void ExtractAsset(Stream fileStream, string destPath)
    {
        try
        {
            if (destPath == null || File.Exists(destPath))
            {
                return;
            }
            IOHelper.EnsureDirectoryExists(destPath);
            try
            {
                // The file is created with a 4096-byte buffer and a random-access hint.
                using (var fileCopy = File.Create(destPath, 4096, FileOptions.RandomAccess))
                {
                    fileStream.CopyTo(fileCopy);
                }
            }
            catch
            {
                // A partly written file is removed so that a later import extracts it again.
                File.Delete(destPath);
                throw;
            }
        }
        finally
        {
            fileStream?.Dispose();
        }
    }
}
