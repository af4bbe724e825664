/*
 * Builds a progress dialog in code: a wrapping status line over a progress bar, then a
 * right-aligned row of Open, Cancel and Close buttons. The status, bar and buttons bind by
 * property name to the view model, which is passed to the base and also set as the data context.
 * Text, bar value, commands and button visibility therefore follow the view model as it changes.
 * CreateButton builds each of the three buttons.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs
{
    /// <summary>
    /// Generic progress dialog: the status message and percentage of its view model, with Open,
    /// Cancel and Close buttons shown as the view model's state allows.
    /// </summary>
    public class ProgressDialog : DialogBase
    {
        public ProgressDialog(ProgressDialogViewModel viewModel) : base(viewModel)
        {
            // The name-based bindings below resolve against this view model.
            DataContext = viewModel;
            Width = 420;
            // Width stays at 420 while height follows content, so a long wrapped status makes the
            // dialog taller.
            SizeToContent = SizeToContent.Height;

            var status = new TextBlock { TextWrapping = global::Avalonia.Media.TextWrapping.Wrap };
            status.Bind(TextBlock.TextProperty, new Binding(nameof(ProgressDialogViewModel.StatusMessage)));

            // With a range of 0 to 100, ProgressPercent is read as a percentage: 37 fills about
            // 37% of the bar.
            var progress = new ProgressBar { Minimum = 0, Maximum = 100, Margin = new global::Avalonia.Thickness(0, 10) };
            progress.Bind(ProgressBar.ValueProperty, new Binding(nameof(ProgressDialogViewModel.ProgressPercent)));

            var panel = new StackPanel { Margin = new global::Avalonia.Thickness(16) };
            panel.Children.Add(status);
            panel.Children.Add(progress);
            Content = panel;

            // The buttons are the dialog's action buttons row, which a dialog built on this one can swap.
            ActionButtonsTemplate = new FuncDataTemplate<ProgressDialogViewModel>((_, _) =>
            {
                var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right };
                buttons.Children.Add(CreateButton("Open", nameof(ProgressDialogViewModel.OpenCommand), nameof(ProgressDialogViewModel.IsOpenVisible)));
                buttons.Children.Add(CreateButton("Cancel", nameof(ProgressDialogViewModel.CancelCommand), nameof(ProgressDialogViewModel.IsCancelVisible)));
                // Close uses CloseCommand from DialogViewModel, while the other two buttons use
                // commands from ProgressDialogViewModel.
                buttons.Children.Add(CreateButton("Close", nameof(DialogViewModel.CloseCommand), nameof(ProgressDialogViewModel.IsCloseVisible)));
                return buttons;
            });
        }

        /// <summary>
        /// Both paths are resolved against the button's data context, so each button follows its
        /// own command and visibility flag.
        /// </summary>
        private static Button CreateButton(string text, string commandPath, string visibilityPath)
        {
            var button = new Button { Content = text, MinWidth = 80 };
            button.Bind(Button.CommandProperty, new Binding(commandPath));
            button.Bind(IsVisibleProperty, new Binding(visibilityPath));
            return button;
        }
    }
}
