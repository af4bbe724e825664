using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// Shows a share link with a button that copies it.
/// </summary>
public partial class ShareURLDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public ShareURLDialog()
    {
        InitializeComponent();
    }

    public ShareURLDialog(ShareURLDialogViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
