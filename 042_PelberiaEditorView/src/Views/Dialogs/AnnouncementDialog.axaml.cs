using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// Shows the announcement image; its links open through the view model.
/// </summary>
public partial class AnnouncementDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public AnnouncementDialog()
    {
        InitializeComponent();
    }

    public AnnouncementDialog(AnnouncementDialogViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
