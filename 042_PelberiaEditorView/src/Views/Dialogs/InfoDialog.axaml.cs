using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs.Info;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// An info message with its learn-more link and the do-not-show-again option.
/// </summary>
public partial class InfoDialog : WindowBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public InfoDialog() : base(false)
    {
        InitializeComponent();
    }

    public InfoDialog(InfoDialogViewModel viewModel) : base(viewModel, false)
    {
        InitializeComponent();
    }
}
