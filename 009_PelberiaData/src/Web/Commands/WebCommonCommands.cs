using Pelberia.Client;
using Pelberia.Client.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using LanvaLix.Assets;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Commands;

/// <summary>
///     Handles common commands for reporting, including video and clip watched events.
/// </summary>
public class WebCommonCommands(
    Func<CancellationToken, ISynergyClient> clientFactory,
    bool relyOnServiceGeneratedIds,
    Func<CancellationToken, CancellationToken> ctsFactory) : IDataCommonCommands
{
    /// <summary>
    ///     Reports a watched video event.
    /// </summary>
    /// <param name="awareAssetId">Aware asset ID.</param>
    /// <param name="customerId">Customer ID.</param>
    /// <param name="hyperAssetId">Hyper asset ID.</param>
    /// <param name="possessionEventId">Possession event ID.</param>
    /// <param name="source">Source of the report.</param>
    /// <returns>Task representing the asynchronous operation.</returns>
    public async Task ReportVideoWatched(uint? awareAssetId, uint customerId, string hyperAssetId, uint possessionEventId,
        string source)
    {
        // The token comes only from ctsFactory applied to default; callers cannot cancel.
        var cancellation = ctsFactory(default);
        var request = new ReportVideoWatchedRequest()
        {
            AwareAssetId = awareAssetId,
            CustomerId = customerId,
            HyperAssetId = hyperAssetId,
            PossessionEventId = possessionEventId,
            Source = source
        };

        var response = await clientFactory(cancellation).Editor.ReportsCommands.ReportVideoWatched(request, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "reporting video watched");
    }

    /// <summary>
    ///     Reports clips watched event.
    /// </summary>
    public async Task ReportClipWatched(ClipWatchedEntity[] clipWatchedData)
    {
        var cancellation = ctsFactory(default);
        // Each entity is converted to the service's clip-watched shape before the single bulk
        // request.
        var watchedClips = clipWatchedData.Select(d => d.ToClipWatched()).ToArray();
        var response = await clientFactory(cancellation)
            .Editor.CustomerClips.SetWatched(watchedClips, cancellation);
        // Failures report as "reporting video watched" even though this path reports clips.
        ServiceResponseChecker.ThrowIfFailedWhile(response, "reporting video watched");
    }
}
