/*
 * Code-behind for a view typed to PossessionFilterViewModel; constructing it loads the matching
 * XAML markup onto the instance.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.Possession;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters
{
    public class PossessionFilterView : NavigationViewBase<PossessionFilterViewModel>
    {
        public PossessionFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run in the constructor, before the controls are used.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
