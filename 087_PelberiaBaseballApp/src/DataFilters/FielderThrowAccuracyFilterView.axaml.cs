/*
 * Code-behind for a filter view over throw-accuracy data: the constructor loads the XAML layout,
 * and a static converter turns each accuracy value into display text.
 */
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class FielderThrowAccuracyFilterView : NavigationViewBase<FielderThrowAccuracyDataFilterViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public FielderThrowAccuracyFilterView()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Static so XAML can bind it; it expects each bound value to be a boxed ThrowAccuracy and
        /// passes it to DataFilterNameConverter.Name.
        /// </summary>
        public static IValueConverter FielderThrowAccuracyName { get; } = new FuncValueConverter<object, string>(x => DataFilterNameConverter.Name((ThrowAccuracy)x));
    }
}
