/*
 * Passes common commands to the wrapped commands. After ReportClipWatched starts, the same
 * watched-clip array is handed to an optional visitor. ReportVideoWatched is forwarded unchanged.
 */
using Pelberia.Data.Commands;
using Pelberia.Data.Composition.Decorators;
using Pelberia.Data.Entities;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.CommandsDecorators;

public class CommonCommandsDecorator : IDataCommonCommands
{
    private readonly IDataCommonCommands _decoratedCommands;
    private readonly IArgumentVisitor<ClipWatchedEntity[]> _clipWatchedVisitor;

    public CommonCommandsDecorator(
        IDataCommonCommands decoratedCommands, 
        IArgumentVisitor<ClipWatchedEntity[]> clipWatchedVisitor)
    {
        _decoratedCommands = decoratedCommands;
        _clipWatchedVisitor = clipWatchedVisitor;
    }

    public Task ReportVideoWatched(uint? awareAssetId, uint customerId, string hyperAssetId, uint possessionEventId, string source) => 
        _decoratedCommands.ReportVideoWatched(
            awareAssetId, 
            customerId, 
            hyperAssetId, 
            possessionEventId,
            source);

    public Task ReportClipWatched(ClipWatchedEntity[] clipWatchedData)
    {
        // The inner task is not awaited before the visit, so the visitor runs even if that task
        // later fails. The task is returned for the caller to await.
        var res = _decoratedCommands.ReportClipWatched(clipWatchedData);
        _clipWatchedVisitor?.Visit(clipWatchedData);

        return res;
    }
}
