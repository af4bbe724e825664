/*
 * Wraps a media file for a dialog. FileViewModel holds a file on disk with an editable display
 * name, media info and an error message, and derives HasError reactively. MemoryFileViewModel
 * compresses image data from a stream into a JPEG in a temp folder or a given folder, wraps that
 * file, and on dispose deletes it unless a folder was given.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Media.Core.Utilities.VideoInfo;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Media;

public partial class FileViewModel : ViewModelWithSubscriptions
{
    private readonly ObservableAsPropertyHelper<bool> _hasError;

    [Reactive] public partial IMediaInfo? MediaInfo { get; set; }
    [Reactive] public partial string? ErrorMessage { get; set; }
    [Reactive] public partial string? NameWithoutExtension { get; set; }

    public bool HasError => _hasError.Value;
    public FileInfo FileInfo { get; }
    public virtual bool DisposeWithCache => false;

    public FileViewModel(FileInfo fileInfo, string? preferredName = null)
    {
        FileInfo = fileInfo;
        // A preferred name wins over the file name. For example, "clip.mp4" yields "clip".
        NameWithoutExtension = preferredName ?? Path.GetFileNameWithoutExtension(fileInfo.Name);
        // HasError is true only when FileInfo is set and ErrorMessage has at least one character,
        // so a null or empty message gives false. The helper is disposed with the view model.
        _hasError = this
            .WhenAnyValue(o => o.ErrorMessage, o => o.FileInfo, (e, f) => (e, f))
            .Select(o => o is { f: not null, e.Length: > 0 })
            .ToProperty(this, e => e.HasError)
            .DisposeWith(Disposables);
    }
}

public class MemoryFileViewModel : FileViewModel
{
    private readonly string? _keepInDirectory;

    public override bool DisposeWithCache => true;

    /// <summary>
    /// The base constructor runs first, so the file is written before this body. The random base
    /// name it sets is then replaced with the given name.
    /// </summary>
    public MemoryFileViewModel(Stream data, string name, string? keepInDirectory = null)
        : base(CreateFileInfo(data, keepInDirectory))
    {
        _keepInDirectory = keepInDirectory;

        NameWithoutExtension = name;
    }

    private static FileInfo CreateFileInfo(Stream data, string? keepInDirectory = null)
    {
        // Without a directory, files go to an "Editor" folder under the system temp path.
        // CreateDirectory does nothing if the folder already exists.
        var dir = keepInDirectory == null
            ? Path.Combine(Path.GetTempPath(), "Editor")
            : Path.Combine([keepInDirectory]);
        Directory.CreateDirectory(dir);

        // make sure to resize so avalonia does not need to decode a lot of pixel data
        var previewCompressed = Pelberia.Client.Skia.Utilities.ImageCompressor.Compress(
            data,
            maxWidth: 1920,
            maxHeight: 1080,
            jpegQuality: 85);

        // A random file name keeps instances from overwriting each other's files. The name always
        // ends in ".jpg", matching the compressor's output settings.
        var name = Path.Combine(dir, Path.GetRandomFileName() + ".jpg");
        File.WriteAllBytes(name, previewCompressed);
        return new FileInfo(name);
    }

    protected override void Dispose(bool isDisposing)
    {
        base.Dispose(isDisposing);

        // Files in a caller-given directory stay on disk. Only temp files are deleted, and a
        // failed delete is logged as a warning instead of being thrown.
        if (_keepInDirectory != null)
        {
            return;
        }

        try
        {
            FileInfo.Delete();
        }
        catch (Exception e)
        {
            Serilog.Log.Warning(e, "Can't delete temp image");
        }
    }
}
