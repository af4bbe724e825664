/*
 * Drives a non-modal dialog that exports media clips either to a folder or to a single Synergy
 * file through IContentExportService. Export chooses the route from the options type. Each route
 * stores the items, runs the service with this dialog as the progress sink and ContinueExport as
 * the user-confirmation callback, then turns the result or any exception into a final message
 * through CompleteExport. A single CancellationTokenSource field marks an export as running: a
 * second export is refused while it is set, and Close cancels through it. The service reports
 * progress by calling ReportItem and ReportComplete, which queue their property updates on the
 * Dispatcher.
 */
using Serilog;
using System.Diagnostics;
using Pelberia.Client.Telemetry;
using Pelberia.Editor.ViewModel.Telemetry;
using ReactiveUI;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs;

public abstract class ExportMediaDialogViewModelBase : ExportDialogViewModelBase
{
    /// <summary>
    /// Implementations receive the content to export and the options that select the target.
    /// </summary>
    public abstract Task Export(IEnumerable<IExportContent> items, ExportOptions options);

    protected ExportMediaDialogViewModelBase(InfrastructureBroker infrastructureBroker, AppBroker appBroker, IJobProgressManager jobProgressManager)
        : base(infrastructureBroker, appBroker, jobProgressManager)
    {
    }
}

public class ExportMediaDialogViewModel : ExportMediaDialogViewModelBase,
                                          IExportProgress
{
    private readonly IContentExportService _contentExportService;
    private CancellationTokenSource? _cancellation;

    private IList<IExportContent>? _items;
    public IList<IExportContent>? Items
    {
        get => _items;
        private set => this.RaiseAndSetIfChanged(ref _items, value);
    }

    /// <summary>
    /// Accept is enabled only while CanCancel is false.
    /// </summary>
    protected override bool CanAccept()
    {
        return !CanCancel;
    }

    public ExportMediaDialogViewModel(InfrastructureBroker infrastructureBroker,
                                      AppBroker appBroker,
                                      IJobProgressManager jobProgressManager,
                                      IContentExportService contentExportService,
                                      string dialogTitle)
         : base(infrastructureBroker, appBroker, jobProgressManager)
    {
        _contentExportService = contentExportService;

        IsModal = false;
        Title = dialogTitle;

        // Keeps ItemsCount equal to the size of Items, with null counting as 0; the subscription
        // ends when Disposables is disposed.
        this.WhenAnyValue(vm => vm.Items)
            .Subscribe(value => ItemsCount = value?.Count ?? 0)
            .DisposeWith(Disposables);
    }

    public override async Task Export(IEnumerable<IExportContent> items, ExportOptions options)
    {
        // Only ExportSynergyFileOptions goes to the single-file route; every other options type is
        // exported to a folder.
        if (options is ExportSynergyFileOptions synergyFile)
        {
            await ExportToSynergyFile(items, synergyFile);
        }
        else
        {
            await ExportToFolder(items, options);
        }
    }

    /// <summary>
    /// Passed to the export service as its confirmation callback. The task's result is the user's
    /// answer to whether the clips that do have video should still be exported.
    /// </summary>
    private Task<bool> ContinueExport()
    {
        var message = "Some clips do not have video available. This could be because the source video is not available from the cloud, or because your device does not have sufficient disk space." + Environment.NewLine + Environment.NewLine
                    + "Do you want to export the remaining clips?";
        return DialogService.ConfirmDialogAsync(Title, message, this, true);
    }

    private async Task ExportToFolder(IEnumerable<IExportContent> exportContent, ExportOptions options)
    {
        using var telemActivity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.ExportToFolder);

        // If a previous export still holds a token source, this reports a failure and starts
        // nothing.
        if (_cancellation is not null)
        {
            CompleteExport("Failed! Unable to start the export.", ExportResult.Canceled);
            return;
        }

        // These defaults stand unless the service returns. If it throws, the result stays Failed
        // and the message is replaced in the catch blocks.
        var exportResult = ExportResult.Failed;
        var infoMessage = "Export is available.";
        var warningMessage = "Not all clips were exported. "
                           + "Please confirm all clips are playable, there is a valid file path and there is sufficient local disk space." + Environment.NewLine + Environment.NewLine
                           + "If output is still incomplete after restarting the Editor and trying again, please contact Support.";

        _cancellation = new CancellationTokenSource();

        ExportFolder = options.OutputPath;

        // The sequence is copied into a list so that Items, its count and the list the service
        // receives all see the same contents.
        Items = exportContent.ToList();

        Title = $"Export: {options.Title}";
        Status = "Initializing export...";
        // Extra guidance depends on the folder options, so a single combined video or a text
        // overlay warns that the export will take longer.
        Info = GetInfoFromOptions(options);

        try
        {
            // The service reports progress through this instance as IExportProgress.
            exportResult = await _contentExportService.ExportContent(Items, options, this, ContinueExport, _cancellation?.Token ?? default);

            if (exportResult == ExportResult.Failed)
            {
                infoMessage = warningMessage;
                telemActivity?.SetStatus(ActivityStatusCode.Error, infoMessage);
            }
            else if (exportResult == ExportResult.Canceled)
            {
                infoMessage = "Export has been canceled.";
            }
            else
            {
                telemActivity?.SetStatus(ActivityStatusCode.Ok);
            }
        }
        catch (PathTooLongException e)
        {
            Log.Error(e, $"Failed to export '{options.Title}'");

            infoMessage = "Export could not be completed - path is too long. Please shorten specified directory and filename and try again.";
            telemActivity?.SetStatus(ActivityStatusCode.Error, infoMessage);
        }
        catch (Exception e)
        {
            Log.Error(e, $"Failed to export '{options.Title}'");

            infoMessage = warningMessage;
            telemActivity?.SetStatus(ActivityStatusCode.Error, infoMessage);
        }
        finally
        {
            // Clearing the field in finally lets a later export start even after a failure.
            _cancellation?.Dispose();
            _cancellation = null;
        }

        // Runs after the finally block, so the dialog completes on every path except the early
        // refusal above.
        CompleteExport(infoMessage, exportResult);
    }

    /// <summary>
    /// Unlike the folder route, this sets the title and status before checking for a running
    /// export, and it creates the token source inside the try.
    /// </summary>
    private async Task ExportToSynergyFile(IEnumerable<IExportContent> exportContent, ExportSynergyFileOptions options)
    {
        using var telemActivity = OpenTelemetryClient.Instance.StartActivity(Keys.Activities.Edit.ExportToSynergyFile);

        var fileName = Path.GetFileNameWithoutExtension(options.OutputPath);

        Title = $"Export media: {fileName}";
        Status = "Initializing export...";

        var exportResult = ExportResult.Failed;

        if (_cancellation is not null)
        {
            CompleteExport("Failed! Unable to start the export.", ExportResult.Canceled);
            return;
        }

        try
        {
            _cancellation = new CancellationTokenSource();

            ExportFolder = Path.GetDirectoryName(options.OutputPath);

            Items = exportContent.ToList();

            exportResult = await _contentExportService.ExportContent(Items, options, this, ContinueExport, _cancellation.Token);

            if (exportResult == ExportResult.Failed)
            {
                telemActivity?.SetStatus(ActivityStatusCode.Error, "Media is missing for some clips");
            }
            else if (exportResult == ExportResult.Success)
            {
                telemActivity?.SetStatus(ActivityStatusCode.Ok);
            }
        }
        catch (Exception ex)
        {
            telemActivity?.EnrichFromException(ex, $"Failed to export '{options.Title}'", setErrorStatus: true);
            Log.Error(ex, $"Failed to export '{options.Title}'");
        }
        finally
        {
            _cancellation?.Dispose();
            _cancellation = null;
        }

        // Any result other than Success, including Canceled and results from exceptions, shows the
        // missing-media warning.
        CompleteExport(exportResult == ExportResult.Success ? "Export is available." : "Warning: Media is missing for some clips." + Environment.NewLine + "These clips might not play back correctly on import.",
                       exportResult);
    }

    /// <summary>
    /// Only this same instance counts as a duplicate, so several media export dialogs can be open
    /// in navigation at once.
    /// </summary>
    public override bool IsDuplicateInNavigation(DialogViewModel dialog)
    {
        return ReferenceEquals(dialog, this);
    }

    /// <summary>
    /// Closing cancels a running export through its token before the base close runs.
    /// </summary>
    public override Task Close()
    {
        _cancellation?.Cancel();
        _cancellation?.Dispose();
        _cancellation = null;

        return base.Close();
    }

    /// <summary>
    /// The update is queued with BeginInvoke, so the reporting call returns without waiting for the
    /// UI. For index 2.5 of 10, the status reads "3 of 10" and the percentage is 25.
    /// </summary>
    public void ReportItem(double index, int total, IExportContent itemProcessing, string entity)
    {
        Dispatcher.BeginInvoke(() =>
        {
            Status = $"Processing: {entity} {(int)Math.Floor(index) + 1} of {total}";
            ProgressPercent = ApproxPercentage(index, total);

            SynchronizeProgress();
        });
    }

    public void ReportComplete()
    {
        Dispatcher.BeginInvoke(() =>
        {
            Completed = true;
        });
    }

    /// <summary>
    /// A total of zero gives 0 rather than a division by zero. Convert.ToInt32 rounds to the
    /// nearest integer with ties to even, so index 0.125 of 1 gives 12.
    /// </summary>
    private static int ApproxPercentage(double index, int total)
    {
        return total == 0 ? 0 : Convert.ToInt32(index * 100.0 / total);
    }

    private string GetInfoFromOptions(ExportOptions options)
    { // info message depeding on selected options
        // SingleVideo takes precedence over IncludeTextOverlay, and non-folder options get an
        // empty string.
        if(options is ExportFolderOptions folderOptions)
        {
            if(folderOptions.SingleVideo)
            {
                return "(Please allow extra time to combine clips.)";
            }
            else if(folderOptions.IncludeTextOverlay)
            {
                return "(Please allow extra time to add Overlay.)";
            }
        }
        return string.Empty;
    }
}
