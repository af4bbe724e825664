/*
 * Code-behind for a view typed to PrimaryDefendersFilterViewModel through its generic base; the
 * constructor loads the paired XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.PrimaryDefenders;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters
{
    public class PrimaryDefendersFilterView : NavigationViewBase<PrimaryDefendersFilterViewModel>
    {
        public PrimaryDefendersFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load builds the controls declared in the matching markup onto this view.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
