using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// The progress of an export (media, matrix CSV or tagging templates): status, progress and where it goes.
/// </summary>
public partial class ExportMediaDialog : WindowBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public ExportMediaDialog() : base(false)
    {
        InitializeComponent();
    }

    public ExportMediaDialog(ExportDialogViewModelBase viewModel) : base(viewModel, false)
    {
        InitializeComponent();
    }
}
