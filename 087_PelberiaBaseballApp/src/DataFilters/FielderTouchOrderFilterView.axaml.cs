using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    /// <summary>
    /// The DataFilter view for filter the display
    /// based on the outcomes of each fielders turn
    /// with the ball.
    /// </summary>
    public sealed partial class FielderTouchOrderFilterView : NavigationViewBase<FielderTouchOrderDataFilterViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);


        /// <summary>
        /// Initialize a new instance
        /// </summary>
        public FielderTouchOrderFilterView()
        {
            // Loads the markup; its bindings are not checked at build time, since compiled
            // bindings are off.
            InitializeComponent();
        }
    }
}
