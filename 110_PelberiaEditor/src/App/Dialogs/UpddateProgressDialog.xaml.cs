/*
 * Shows the update progress view model in the shared progress dialog, with its action buttons
 * taken from a dynamically bound cancel template resource.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Pelberia.Editor.View.Dialogs;

namespace Pelberia.Editor.App.Dialogs
{
    internal class UpddateProgressDialog : ProgressDialog
    {
        public UpddateProgressDialog(UpdateProgressDialogViewModel viewModel) : base(viewModel)
        {
            Bind(ActionButtonsTemplateProperty, new DynamicResourceExtension("CancelProgressDialogTemplate"));
        }
    }
}
