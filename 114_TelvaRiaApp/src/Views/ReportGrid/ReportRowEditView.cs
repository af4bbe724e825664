using Avalonia.Markup.Xaml;
using Pelberia.Views;
using TelvaRia.Core.ViewModels.ReportGrid;

namespace TelvaRia.App.Views.ReportGrid;

/// <summary>
/// The options of a report row, shown as a modal.
/// </summary>
public class ReportRowEditView : NavigationViewBase<ReportRowEditViewModel>
{
    public ReportRowEditView()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
