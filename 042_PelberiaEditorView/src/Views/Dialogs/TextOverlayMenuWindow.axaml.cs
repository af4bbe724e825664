using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.TextOverlays;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// A floating window holding a text overlay menu.
/// </summary>
public partial class TextOverlayMenuWindow : WindowBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public TextOverlayMenuWindow() : base(false)
    {
        InitializeComponent();
    }

    public TextOverlayMenuWindow(TextOverlayMenuDialogViewModel viewModel) : base(viewModel, true)
    {
        InitializeComponent();
    }
}
