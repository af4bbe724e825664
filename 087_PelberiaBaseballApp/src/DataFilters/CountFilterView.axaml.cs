/*
 * Avalonia view for a count data filter whose XAML markup is loaded in the constructor. Its three
 * static converters turn lead options and strike and ball counts into display text from the Master
 * resources, for use by bindings.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class CountFilterView : NavigationViewBase<CountDataFilterViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public CountFilterView()
        {
            InitializeComponent();
        }

        public static global::Avalonia.Data.Converters.IValueConverter LeadOption { get; } = new FuncValueConverter<LeadOption, string>(
            value =>
            {
                // Looks up a resource keyed by the enum member's name. A missing or empty entry
                // falls back to that name itself.
                var str = Master.ResourceManager.GetString(value.ToString());

                if (string.IsNullOrEmpty(str))
                {
                    str = value.ToString();
                }

                return str;
            });

        public static global::Avalonia.Data.Converters.IValueConverter Strikes { get; } = new FuncValueConverter<int, string>(
            value => value >= 3 ? Master.TwoStrikesExcluding32 : $"{value} {(value == 1 ? Master.Strike : Master.Strikes)}");

        public static global::Avalonia.Data.Converters.IValueConverter Balls { get; } = new FuncValueConverter<int, string>(
            value => $"{value} {(value == 1 ? Master.Ball : Master.Balls)}");
    }
}
