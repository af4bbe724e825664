/*
 * Content generator of a declared type. It generates from export items asynchronously, reports
 * success as a boolean and has an asynchronous cleanup step.
 */
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Content.Export;

namespace Pelberia.Editor.Services.Content.Interfaces;

public interface IContentGenerator
{
    ContentGenerationType Type { get; }

    Task<bool> GenerateAsync(IEnumerable<IExportContent> items, CancellationToken token);

    Task CleanupAsync();
}
