using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class PlayerSeasonsFilterView : NavigationViewBase<PlayerSeasonsFilterViewModel>
    {
        public PlayerSeasonsFilterView()
        {
            // Must come first; it assigns IncludeInProgressCheckBox.
            InitializeComponent();
            // Hidden, yet still bound two-way to the main player filter's DisplayMode; users just can't
            // toggle it here.
            IncludeInProgressCheckBox.IsVisible = false;
        }

        private CheckBox IncludeInProgressCheckBox;

        /// <summary>The earliest and the latest season of a league's list, by name (the year).</summary>
        public static IValueConverter FirstSeason { get; } = new FuncValueConverter<IEnumerable<SeasonViewModel>, string>(s => s?.Min(v => v.Name));

        public static IValueConverter LastSeason { get; } = new FuncValueConverter<IEnumerable<SeasonViewModel>, string>(s => s?.Max(v => v.Name));

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            IncludeInProgressCheckBox = this.FindControl<CheckBox>("IncludeInProgressCheckBox");
        }
    }
}
