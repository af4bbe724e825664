/*
 * Wires the view model's focus request to the EditName text box, which gets focus and has all its
 * text selected.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs;

public partial class CreateImportEditDialog : DialogBase
{
    public CreateImportEditDialog(CreateImportEditDialogViewModel viewModel) : base(viewModel)
    {
        this.InitializeComponent();
        // Posting queues the work to run later on the UI thread, so the view model may invoke this
        // callback from any thread.
        viewModel.OnFocusAndSelectEditNameRequested = () =>
            Dispatcher.UIThread.Post(() =>
            {
                var textBox = this.FindControl<TextBox>("EditName");
                textBox.Focus();
                textBox.SelectAll();
            });
    }
}
