/*
 * Asks the media cache cleanup service how many bytes of allowed files could be freed, and if
 * there are none it shows an informational message and stops. Otherwise it shows a confirmation
 * dialog with that size in readable form. Only if the user picks the clear button does it run the
 * cleanup through the caller's busy wrapper, inside a telemetry activity, and then report success
 * or failure in a final dialog.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.Infrastructure.Utilities;
using Pelberia.Editor.Services;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Telemetry;

namespace Pelberia.Editor.ViewModel.Dialogs;

public class ClearCacheNowHandler : IClearCacheNowHandler
{
    private readonly IDialogService _dialogService;
    private readonly IMediaCacheCleanupService _mediaCacheCleanupService;

    public ClearCacheNowHandler(IDialogService dialogService,
                                IMediaCacheCleanupService mediaCacheCleanupService)
    {
        _dialogService = dialogService;
        _mediaCacheCleanupService = mediaCacheCleanupService;
    }

    /// <summary>
    /// withBusy receives the cleanup action and a progress caption and returns whether the work
    /// succeeded; that boolean alone decides the telemetry status and the closing message.
    /// </summary>
    public async Task ClearCacheNow(Func<Action, string, Task<bool>> withBusy)
    {
        ulong recoverableBytes = (ulong)_mediaCacheCleanupService.GetRegainedDiskSpace(0).AllowedFilesOnlySpace;
        if (recoverableBytes == 0)
        {
            await _dialogService.MessageBoxAsync(
                "Disk Space",
                "There is no cached video available to be cleared. If you have made edits available offline, they may be removed " +
                "from your cache after selecting \"Remove Offline\" for each item.",
                 new[] { "OK" });
            return;
        }

        string[] options = { Resources.Strings.ClearCacheButton, "Cancel" };
        string humanReadableSpace = DiskSpaceUtilities.GetHumanReadableBytesDescription(recoverableBytes);

        int? spaceNeededResult = await _dialogService.MessageBoxAsync(Resources.Strings.ClearCacheMessage_Title,
            string.Format(Resources.Strings.ClearCacheMessage_Format, humanReadableSpace),
                    options);

        // A null result, meaning the dialog closed without a button, or choosing Cancel skips the
        // cleanup; the chosen index is matched to the clear button by its text.
        if (spaceNeededResult.HasValue &&
            options[spaceNeededResult.Value] == Resources.Strings.ClearCacheButton)
        {
            bool result;
            using (var activity = OpenTelemetryClient.Instance.StartActivity(
                Keys.Activities.Options.ClearCacheNow))
            {
                activity?.SetTag(Keys.Properties.Description, humanReadableSpace);

                result = await withBusy(() => _mediaCacheCleanupService.CleanUpCache(0), "Clearing cache...");
                // A description is attached only on failure; success gets Ok with no message.
                activity?.SetStatus(result ? System.Diagnostics.ActivityStatusCode.Ok : System.Diagnostics.ActivityStatusCode.Error, result ? null : "Error clearing cache");
            }

            string clearMessage = result ? "Cache has been cleared." : "A problem has occurred. Please contact Pelberia Support.";

            await _dialogService.MessageBoxAsync("Disk Space",
                        clearMessage, ["OK"]);
        }
    }
}
