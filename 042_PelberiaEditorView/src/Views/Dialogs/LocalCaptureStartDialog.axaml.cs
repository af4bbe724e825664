using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// The waiting dialog shown while a local capture starts.
/// </summary>
public partial class LocalCaptureStartDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public LocalCaptureStartDialog()
    {
        InitializeComponent();
    }

    public LocalCaptureStartDialog(LocalCaptureStartViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
