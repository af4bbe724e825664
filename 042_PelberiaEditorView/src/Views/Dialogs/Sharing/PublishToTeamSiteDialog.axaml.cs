/*
 * Dialog window that loads its Avalonia XAML layout in both constructors; one constructor passes a
 * view model to DialogBase, while the parameterless one passes none.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Interactivity;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs.Sharing;

public partial class PublishToTeamSiteDialog : DialogBase
{
    /// <summary>
    /// Loads the matching markup into this instance, which builds the dialog's controls.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public PublishToTeamSiteDialog() 
    {
        InitializeComponent();
    }
    public PublishToTeamSiteDialog(PublishToTeamSiteDialogViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
