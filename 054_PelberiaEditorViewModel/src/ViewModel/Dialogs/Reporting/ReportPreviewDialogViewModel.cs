/*
 * Dialog shell titled "Generate Report" that shows whichever report preview view model is assigned
 * to Preview.
 */
using Pelberia.Client.Reporting.ViewModels;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Reporting;

public sealed class ReportPreviewDialogViewModel : DialogViewModel
{
    public ReportPreviewDialogViewModel(InfrastructureBroker infrastructureBroker, AppBroker appBroker)
        : base(infrastructureBroker, appBroker)
    {
        Title = "Generate Report";
    }

    public ReportPreviewViewModel Preview { get; set; }
}
