/*
 * Avalonia dialog view whose constructors both load its XAML, one optionally handing an
 * EnterNameDialogViewModel to DialogBase.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs.ContentManagement;

public partial class EnterNameDialog : DialogBase
{
    /// <summary>
    /// Builds this control's content from its matching .axaml markup, so each constructor calls it.
    /// </summary>
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public EnterNameDialog()
    {
        InitializeComponent();
    }

    public EnterNameDialog(EnterNameDialogViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
