/*
 * Avalonia dialog view that loads its XAML markup when constructed, with or without a view model
 * handed to DialogBase.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Pelberia.Asset.ExternalAssetService.Models;
using Pelberia.Editor.View.Dialogs;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Views.Dialogs.ContentManagement;

public partial class SacsCaptureDialog : DialogBase
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public SacsCaptureDialog()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// The base constructor receives the view model and runs before the markup loads.
    /// </summary>
    public SacsCaptureDialog(SacsCaptureDialogViewModel viewModel) : base(viewModel)
    {
        this.InitializeComponent();
    }
}
