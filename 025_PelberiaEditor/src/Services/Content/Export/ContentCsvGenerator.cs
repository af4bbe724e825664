/*
 * Exports playlist items to a CSV file through CsvFileWriter. GenerateAsync builds one row per
 * item with one cell per visible column and stores the path of the written file. CleanupAsync
 * later deletes that file if it still exists. Only the last path is kept, so cleanup affects only
 * the most recent generation.
 */
using System.Globalization;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Services.Sports;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Content.Interfaces;

namespace Pelberia.Editor.Services.Content.Export;

/// <summary>
/// Writes the exported playlist rows to a CSV file: one column per visible playlist column, headed
/// by its header, each cell the value the column shows for the row, as its text.
/// </summary>
internal class ContentCsvGenerator : IContentGenerator
{
    private readonly IFileSystemHelper _fileSystemHelper;
    private readonly string _path;
    private readonly PlaylistView _playlist;
    private readonly string _fileName;
    private string? _writtenFile;

    public ContentCsvGenerator(IFileSystemHelper fileSystemHelper, string path, PlaylistView playlist, string fileName)
    {
        _fileSystemHelper = fileSystemHelper;
        _path = path;
        _playlist = playlist;
        _fileName = fileName;
    }

    public ContentGenerationType Type => ContentGenerationType.Csv;

    public async Task<bool> GenerateAsync(IEnumerable<IExportContent> items, CancellationToken token)
    {
        // Visibility and column order are read when generation runs, so headers and cells always
        // line up.
        var columns = _playlist.Columns.Where(c => c.IsVisible).ToList();
        // Items that don't implement IPlaylistViewColumnContent are dropped: 5 items of which 3
        // implement it give 3 rows. A null value becomes an empty cell.
        var rows = items.OfType<IPlaylistViewColumnContent>()
            .Select(row => columns.Select(c => c.GetConvertedValue(row, preferAsString: true) ?? string.Empty).ToList())
            .ToList();

        _writtenFile = await new CsvFileWriter(_fileSystemHelper)
            .Write(_path, _fileName, columns.Select(c => c.Header), rows, CultureInfo.CurrentCulture, token);
        // True whenever Write returns; this method itself never returns false.
        return true;
    }

    public Task CleanupAsync()
    {
        // Nothing is deleted before a file has been written, and a file that is already gone is
        // skipped.
        if (_writtenFile != null && _fileSystemHelper.FileExists(_writtenFile))
        {
            _fileSystemHelper.FileDelete(_writtenFile);
        }

        return Task.CompletedTask;
    }
}
