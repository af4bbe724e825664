/*
 * Defines a user control whose layout comes from XAML, plus a static converter that turns a pitch
 * view point into a sign factor.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels;

namespace Pelberia.Baseball.App.DataFilters
{
    public partial class BullpenZonesControl : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        /// <summary>
        /// Yields 1 for Away and -1 for every other view point, so a binding can multiply by it to
        /// mirror zones.
        /// </summary>
        public static IValueConverter BullpenInvertZones { get; } =
            new FuncValueConverter<PitchViewPoint, double>(value => value == PitchViewPoint.Away ? 1 : -1);

        public BullpenZonesControl()
        {
            // Loads the XAML layout at construction.
            this.InitializeComponent();
        }
    }
}
