using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor.Services.Content.Interfaces;

public enum ExportResult
{
    Failed,
    Success,
    Canceled
}

public interface IContentExportService
{
    /// <summary>
    /// Exports the provided content
    /// </summary>
    /// <param name="items">Content that should be exported</param>
    /// <param name="options">Options how the export should be performed</param>
    /// <param name="progress">Callback feedback of the progress update of the export</param>
    /// <param name="continueWhenPrepareFailed">Decide if export should continue if some assets are not available</param>
    Task<ExportResult> ExportContent(IEnumerable<IExportContent> items, ExportOptions options, IExportProgress progress,
        Func<Task<bool>>? continueWhenPrepareFailed = null, CancellationToken token = default);
}
