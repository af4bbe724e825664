/*
 * Avalonia view for the previous-games data filter. It loads its XAML, looks up the games-count
 * text box, and exposes static converters for XAML bindings: option labels, clamping options to
 * the games available, and the filtered/total count text, colour and visibility. A pointer handler
 * moves focus to the view and resets invalid text-box input to the custom facet's maximum.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using Pelberia.Controls.Converters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public partial class PreviousGamesFilterView: NavigationViewBase<PreviousGamesDataFilterViewModel>
    {
        /// <summary>
        /// Assigned in InitializeComponent and null until that runs.
        /// </summary>
        private TextBoxRegex PreviousGamesTextBox;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            PreviousGamesTextBox = this.FindControl<TextBoxRegex>("PreviousGamesTextBox");
        }

        public PreviousGamesFilterView()
        {
            InitializeComponent();
        }

        public static IValueConverter GamesCountOptionConverter { get; } = new FuncValueConverter<int, string>(value => $"{(global::Pelberia.Baseball.Resources.Core.DataFilter.Previous)} {value}");

        public static IMultiValueConverter AvailableGamesCountOptionConverter { get; } = new FuncValuesConverter<int, int, int>((filterOption, totalGames) =>
	        {
		        // Caps the option at the games available: option 10 with 7 games yields 7.
		        return totalGames > filterOption ? filterOption : totalGames;
	        }
        );

        public static IMultiValueConverter TotalGamesConverter { get; } = new FuncValuesConverter<int, int, string>((filteredGamesCount, totalGamesCount) => $"({filteredGamesCount}/{totalGamesCount})");
        /// <summary>
        /// Black when the counts are equal, otherwise a solid brush of a fixed colour.
        /// </summary>
        public static IMultiValueConverter ColorCountGamesConverter { get; } = new FuncValuesConverter<int, int, Avalonia.Media.IBrush>((filteredGamesCount, totalGamesCount) => filteredGamesCount == totalGamesCount ? Avalonia.Media.Brushes.Black : new Avalonia.Media.SolidColorBrush(new Avalonia.Media.Color(255, 240, 71, 82)));
        public static IMultiValueConverter VisibleCountGamesConverter { get; } = new FuncValuesConverter<int, int, bool>((filteredGamesCount, totalGamesCount) => filteredGamesCount != totalGamesCount);

        /// <summary>
        /// Enabled only when games exceed the option: option 10 with 10 games gives false.
        /// </summary>
        public static IMultiValueConverter IsFilterOptionEnabledConverter { get; } = new FuncValuesConverter<int, int, bool>((filterOption, totalGames) => totalGames > filterOption);

        private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
        {
            Focus();
			// Text parsing to 1 through MaxValue is kept; "0", non-numeric text or anything above
			// MaxValue falls through and is replaced.
			if ((int.TryParse(PreviousGamesTextBox.Text, out var previousGamesCount)) && (previousGamesCount > 0) && (previousGamesCount <= ViewModel.Model.PreviousGamesFilter.CustomFacet.MaxValue))
			{
				return;
			}

			PreviousGamesTextBox.Text = ViewModel.Model.PreviousGamesFilter.CustomFacet.MaxValue.ToString();
        }
    }
}
