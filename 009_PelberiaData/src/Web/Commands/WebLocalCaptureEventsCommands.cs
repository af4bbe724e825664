/*
 * Sends local capture events to the Editor service's LocalCaptureCommands through the Synergy
 * client. Both create paths run each event through MigrateData before sending, throw via
 * ServiceResponseChecker on failure, and copy service ids back only when relyOnServiceGeneratedIds
 * is true; Update sends the event unchanged.
 */
using Pelberia.Client;
using Pelberia.Client.Data;
using Pelberia.Data.Commands;
using LanvaLix.Assets;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Commands;

/// <summary>
///     Handles local capture events commands via web using Synergy client.
/// </summary>
public class WebLocalCaptureEventsCommands(
    Func<CancellationToken, ISynergyClient> clientFactory,
    bool relyOnServiceGeneratedIds,
    Func<CancellationToken, CancellationToken> ctsFactory
) : IDataLocalCaptureEventsCommands
{
    /// <summary>
    ///     Creates an local capture event.
    /// </summary>
    public async Task Create(LocalCaptureEvent localCaptureEvent)
    {
        var cancellation = ctsFactory(default);
        // Migration runs before the request so the service receives the corrected media source
        // type; it changes the caller's object in place.
        MigrateData(localCaptureEvent);

        var response = await clientFactory(cancellation)
            .Editor
            .LocalCaptureCommands
            .Create(localCaptureEvent, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "creating local capture event");

        // When the flag is false the caller's own Id is kept, though the response is still checked
        // above.
        if (relyOnServiceGeneratedIds)
        {
            localCaptureEvent.Id = response.Result!;
        }
    }

    /// <summary>
    ///     Creates multiple local capture events.
    /// </summary>
    public async Task Create(IEnumerable<LocalCaptureEvent> localCaptureEvents)
    {
        var cancellation = ctsFactory(default);
        // One list serves migration, the request and id assignment, so all three act on the same
        // objects.
        var newEvents = localCaptureEvents.ToList();
        foreach (var item in newEvents)
        {
            MigrateData(item);
        }

        var response = await clientFactory(cancellation)
            .Editor
            .LocalCaptureCommands
            .Create(newEvents, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "creating local capture event");

        if (relyOnServiceGeneratedIds)
        {
            var serverEditEventIds = response.Result.ToList();
            // Positional match: 2 events and 2 ids give event 0 the first id; fewer ids than
            // events leaves every Id unchanged.
            if (newEvents.Count <= serverEditEventIds.Count)
            {
                for (var i = 0; i < newEvents.Count; i++)
                {
                    newEvents[i].Id = serverEditEventIds[i];
                }
            }
        }
    }

    /// <summary>
    ///     Updates an changed event.
    /// </summary>
    public async Task Update(LocalCaptureEvent localCaptureEvent)
    {
        var cancellation = ctsFactory(default);
        var response = await clientFactory(cancellation)
            .Editor
            .LocalCaptureCommands
            .Update(localCaptureEvent, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(response, "updating local capture event");
    }

    internal static void MigrateData(LocalCaptureEvent localCaptureEvent)
    {
        // Only a MediaFile video source with type Unknown is changed, to File; any other source or
        // type is left as is.
        if (localCaptureEvent.VideoSource is MediaFile mediaFile && mediaFile.MediaSourceType == MediaSourceType.Unknown)
        {
            mediaFile.MediaSourceType = MediaSourceType.File;
        }
    }
}
