/*
 * Declares reporting of a watched video, given several ids and a source string, and of a batch of
 * watched clip entities.
 */
using System.Threading.Tasks;
using Pelberia.Data.Entities;

namespace Pelberia.Data.Commands;

public interface IDataCommonCommands
{
    Task ReportVideoWatched(uint? awareAssetId, uint customerId, string hyperAssetId, uint possessionEventId,
        string source);

    Task ReportClipWatched(ClipWatchedEntity[] clipWatchedData);
}
