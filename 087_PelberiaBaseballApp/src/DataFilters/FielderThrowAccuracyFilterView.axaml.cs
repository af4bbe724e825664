using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class FielderThrowAccuracyFilterView : NavigationViewBase<FielderThrowAccuracyDataFilterViewModel>
    {
        public FielderThrowAccuracyFilterView()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Shared label converter for all six checkboxes; the bound value must be a
        /// FielderThrowAccuracy.
        /// </summary>
        public static IValueConverter FielderThrowAccuracyName { get; } = new Transform(x => ((FielderThrowAccuracy)x).Name());
    }
}
