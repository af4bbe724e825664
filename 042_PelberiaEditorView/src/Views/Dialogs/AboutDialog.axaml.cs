using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// The About dialog: product name, version, copyright and the support contacts.
/// </summary>
public partial class AboutDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public AboutDialog()
    {
        InitializeComponent();
    }

    public AboutDialog(AboutDialogViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
