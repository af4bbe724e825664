/*
 * Avalonia view for filtering batter swing results that loads its XAML markup when constructed and
 * offers a shared converter turning each PracticeSwingResult into localized text.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Resources;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed partial class BatterSwingResultFilterView : NavigationViewBase<BatterSwingResultDataFilterViewModel>
	{
		private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

		/// <summary>
		/// Static, so one instance serves every view; it converts one way only, handing each
		/// PracticeSwingResult to Localization.Localize for its display string.
		/// </summary>
		public static readonly global::Avalonia.Data.Converters.IValueConverter Converter = new global::Avalonia.Data.Converters.FuncValueConverter<Pelberia.Baseball.Model.Games.PracticeSwingResult, string>((Pelberia.Baseball.Model.Games.PracticeSwingResult value) => Converters.Localization.Localize(value));

		public BatterSwingResultFilterView()
		{
			// Loads the markup that builds this view's controls, so it must run during
			// construction.
			InitializeComponent();
		}
	}
}
