using Avalonia.ReactiveUI;

namespace Pelberia.Baseball.App.DataPanel;

/// <summary>
/// The base of the data panel's report views: a view over its report's view model.
/// </summary>
public class ReportViewControl<TViewModel> : ReactiveUserControl<TViewModel>
    where TViewModel : class
{
}
