/*
 * Avalonia dialog that loads its XAML layout; when given a view model, hands it to the base dialog
 * and then initializes it.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Dialogs;

public class SelectTimelineSegmentDialog : DialogBase
{
    /// <summary>
    /// Builds the layout alone, with no view model set or initialized.
    /// </summary>
    public SelectTimelineSegmentDialog()
    {
        this.InitializeComponent();
    }

    public SelectTimelineSegmentDialog(SelectTimelineSegmentDialogViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
        viewModel.Initialize();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
