using ReactiveUI.SourceGenerators;
using Pelberia.Editor.Services.Content.Interfaces;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Dialogs;

/// <summary>
/// The export progress dialogs: a job in the progress list that knows where its output goes and
/// ends with an export result.
/// </summary>
public abstract partial class ExportDialogViewModelBase : JobProgressWindowViewModelBase
{
    protected ExportDialogViewModelBase(InfrastructureBroker infrastructureBroker, AppBroker appBroker, IJobProgressManager jobProgressManager)
        : base(infrastructureBroker, appBroker, jobProgressManager, "Export")
    {
    }

    [Reactive] public partial string ExportFolder { get; protected set; }

    [Reactive] public partial string ExportFile { get; protected set; }

    [Reactive] public partial ExportResult Result { get; private set; }

    /// <summary>
    /// Ends the job with the message; only a successful export counts as completed.
    /// </summary>
    protected void CompleteExport(string message, ExportResult result)
    {
        Result = result;
        CompleteJob(message, result == ExportResult.Success);
    }
}
