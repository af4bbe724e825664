/*
 * Avalonia view for the catcher-throws data filter: it loads its markup when constructed and
 * exposes a shared converter for the "CatcherThrows" facet that the markup can reference.
 */
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed partial class CatcherThrowsFilterView : NavigationViewBase<CatcherThrowsDataFilterViewModel>
	{
		/// <summary>
		/// Loads the matching AXAML into this instance, so the constructor must call it before any
		/// named controls or bindings exist.
		/// </summary>
		private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

		public CatcherThrowsFilterView()
		{
            this.InitializeComponent();
		}
		/// <summary>
		/// Created once by the static initializer, so every binding that references it shares one
		/// converter instance.
		/// </summary>
		public static IValueConverter CatcherThrowsName { get; } = new BaseballFacetNameConverter("CatcherThrows");
	}
}
