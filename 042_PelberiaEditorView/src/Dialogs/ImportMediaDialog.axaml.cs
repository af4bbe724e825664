/*
 * Builds the import-media dialog view; both constructors load its XAML markup, and one also passes
 * an ImportMediaDialogViewModel to DialogBase.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Templates;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Tools;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Dialogs;

public partial class ImportMediaDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public ImportMediaDialog()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// The base constructor receives the view model before InitializeComponent runs, so markup
    /// loads after DialogBase setup.
    /// </summary>
    public ImportMediaDialog(ImportMediaDialogViewModel viewModel) : base(viewModel)
    {
        this.InitializeComponent();
    }
}
