using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// Asks for the text of a new text overlay.
/// </summary>
public partial class AddTextOverlayDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public AddTextOverlayDialog()
    {
        InitializeComponent();
    }

    public AddTextOverlayDialog(AddTextOverlayDialogViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
