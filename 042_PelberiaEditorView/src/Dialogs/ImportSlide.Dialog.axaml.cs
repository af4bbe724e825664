/*
 * Window for the slide import dialog that loads its XAML layout and refuses to close while its
 * view model reports an open file picker.
 */
using Avalonia.Markup.Xaml;
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs
{
  public partial class ImportSlideDialog : DialogBase
  {
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public ImportSlideDialog()
    {
      InitializeComponent();
    }

    public ImportSlideDialog(ImportSlideDialogViewModel viewModel)
      : base(viewModel)
    {
      InitializeComponent();
    }

    protected override void OnClosing(WindowClosingEventArgs e)
    {
      // With no matching view model, closing proceeds normally; otherwise a cancelled close
      // returns before base.OnClosing runs.
      if (ViewModel is ImportSlideDialogViewModel dialogViewModel && dialogViewModel.IsFilePickerOpen)
      {
        e.Cancel = true;
        return;
      }
      base.OnClosing(e);
    }
  }
}
