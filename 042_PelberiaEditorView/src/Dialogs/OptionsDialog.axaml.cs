/*
 * Loads the dialog's XAML, then adds resources, a footer, hotkey grid columns and a slide-order
 * item template to its named parts.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs;

public partial class OptionsDialog : DialogBase
{
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        AddOptionsResources();
        this.FindControl<ContentControl>("PART_Footer")!.Content = BuildFooter();
        AddAppActionColumns(this.FindControl<DataGrid>("PART_Hotkeys")!);
        this.FindControl<ComboBox>("PART_SlidesPostOrder")!.ItemTemplate = CreateSlidesPostOrderTemplate();
    }

    public OptionsDialog()
    {
        InitializeComponent();
    }

    public OptionsDialog(OptionsDialogViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
        // The view model is prepared on Loaded, after the controls have been built.
        this.Loaded += (_, _) => { viewModel.PrepareForDisplay(); };
    }
}
