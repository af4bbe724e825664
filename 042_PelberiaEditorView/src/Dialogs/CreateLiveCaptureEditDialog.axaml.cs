/*
 * Loads the dialog's Avalonia XAML layout and, when built from a view model, exposes that view
 * model's info dialog provider as a read-only property.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Pelberia.Editor.Services;
using Pelberia.Editor.View.Converters;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Resources;

namespace Pelberia.Editor.View.Dialogs;

public partial class CreateLiveCaptureEditDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// Leaves InfoDialogProvider null, since only the view model constructor assigns it.
    /// </summary>
    public CreateLiveCaptureEditDialog()
    {
        InitializeComponent();
    }

    public CreateLiveCaptureEditDialog(CreateLiveCaptureEditDialogViewModel viewModel) : base(viewModel)
    {
        // Set before the XAML loads, so the property already holds its value while loading runs.
        InfoDialogProvider = viewModel.InfoDialogProvider;
        InitializeComponent();
    }

    public IInfoDialogProvider InfoDialogProvider { get; }
}
