/*
 * Loads the label-editing layout, then makes the TxtNewLabel box take focus when loaded and pass
 * its text to the add-label command on Enter.
 */
namespace TelvaRia.App.Views.AppState
{
    using Avalonia.Controls;
    using Avalonia.Markup.Xaml;
    using TelvaRia.Controls.Extensions;
    using TelvaRia.Core.ViewModels.AppState;
    using Pelberia.Views;

    public class EditStateLabelsView : NavigationViewBase<EditStateLabelsViewModel>
    {
        public EditStateLabelsView()
        {
            this.InitializeComponent();

            var txtNewLabel = this.FindControl<AutoCompleteBox>("TxtNewLabel");
            txtNewLabel.FocusOnLoad();
            txtNewLabel.ExecuteOnEnterKey(ExecuteAddLabelCommand);
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void ExecuteAddLabelCommand(string text)
        {
            // CanExecute is asked with null, not the typed text, so the text plays no part in the
            // check.
            if (!ViewModel.AddLabelCommand.CanExecute(null))
            {
                return;
            }

            ViewModel.AddLabelCommand.Execute(text);
        }
    }
}
