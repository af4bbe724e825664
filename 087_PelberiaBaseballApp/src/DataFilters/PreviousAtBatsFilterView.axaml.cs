/*
 * Shows the previous-at-bats filter and, on pointer press, takes focus and resets its text box to
 * the facet's maximum unless the box holds a whole number from 1 to that maximum.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Reactive;
using System.Reactive.Disposables;
using Avalonia.Input;
using ReactiveUI;
using Avalonia.ReactiveUI;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public partial class PreviousAtBatsFilterView : NavigationViewBase<PreviousAtBatsDataFilterViewModel>
    {
        private Pelberia.Controls.TextBoxRegex PreviousAtBatsTextBox;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            PreviousAtBatsTextBox = this.FindControl<Pelberia.Controls.TextBoxRegex>("PreviousAtBatsTextBox");
        }

        public PreviousAtBatsFilterView()
        {
            InitializeComponent();
        }

        private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
        {
            Focus();
            //Handle TextBox Auto Update
            if (int.TryParse(PreviousAtBatsTextBox.Text, out var result) == false
                || result <= 0
                || result > ViewModel.Model.PreviousAtBatsFilter.CustomFacet.MaxValue)
                PreviousAtBatsTextBox.Text = ViewModel.Model.PreviousAtBatsFilter.CustomFacet.MaxValue.ToString();
        }
    }
}
