using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs;

/// <summary>
/// Confirms the deletion of a published timeline, with the choice to unpublish it.
/// </summary>
public partial class DeletePublishedTimelineDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Lets the XAML designer create the window without a view model.
    /// </summary>
    public DeletePublishedTimelineDialog()
    {
        InitializeComponent();
    }

    public DeletePublishedTimelineDialog(DeletePublishedTimelineDialogViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
