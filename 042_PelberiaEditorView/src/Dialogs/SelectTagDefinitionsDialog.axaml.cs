/*
 * Avalonia dialog view that loads its XAML layout in both constructors; the view-model constructor
 * also hands the model to DialogBase, then initializes it.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectTagDefinitionsDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public SelectTagDefinitionsDialog()
    {
        InitializeComponent();
    }
    
    public SelectTagDefinitionsDialog(SelectTagDefinitionsDialogViewModel viewModel)
        :base(viewModel)
    {
        InitializeComponent();
        // Runs only after the base has the view model and the layout is loaded.
        viewModel.Initialize();
    }
}
