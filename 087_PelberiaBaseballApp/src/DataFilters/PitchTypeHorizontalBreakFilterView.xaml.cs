/*
 * Code-behind for a filter view that loads its XAML, then watches the list box's first scroll
 * viewer and resets the average text block's right margin whenever the vertical scroll maximum
 * changes. Pressing a pointer takes focus back to the view, and a static converter wraps range
 * facets in view models for bindings.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Views;
using Pelberia.Baseball.Resources.Core;
using static Pelberia.Baseball.App.Converters;
using static Pelberia.Baseball.App.DataFilters.PitchTypeVelocityFilterView;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed partial class PitchTypeHorizontalBreakFilterView : NavigationViewBase<PitchTypeHorizontalBreakDataFilterViewModel>
	{
		private global::Avalonia.Controls.TextBlock AVGTextBlock;
		private global::Avalonia.Controls.ListBox listBox;
		/// <summary>
		/// Must run before the constructor's subscriptions, which use both fields.
		/// </summary>
		private void InitializeComponent()
		{
		    AvaloniaXamlLoader.Load(this);
		    AVGTextBlock = this.FindControl<global::Avalonia.Controls.TextBlock>("AVGTextBlock");
		    listBox = this.FindControl<global::Avalonia.Controls.ListBox>("listBox");
		}

		#region Fields

		private const double _rightMarginWithVerticalScroll = 51;

		private const double _rightMarginWithoutVerticalScroll = 41;

		#endregion

		#region Constructor

		public PitchTypeHorizontalBreakFilterView()
		{
			InitializeComponent();

			var subs = new CompositeDisposable();
            // Take(1) means only the first scroll viewer assigned is watched.
            listBox
				.GetObservable(ListBox.ScrollProperty)
				.OfType<ScrollViewer>()
				.Take(1)
				.Subscribe(scrollViewer =>
				{
					// A Y maximum above zero means content overflows vertically: for example,
					// Y=120 gives margin 51 and Y=0 gives 41.
					scrollViewer
						.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
						.Subscribe(barMaximum => AVGTextBlock.Margin = new Avalonia.Thickness(0, 0, barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, 0));
				});

			Observable.FromEventPattern(listBox, nameof(DetachedFromLogicalTree))
				.Take(1)
				.Subscribe(_ => subs.Dispose());
		}

		#endregion

		#region Methods

		private void InputElement_OnPointerPressed(
						object sender,
						PointerPressedEventArgs e)
				{
					// Focus this, or else the TextBox of the slider will keep focus.
					Focus();
				}
				
		#endregion

		#region Property

		/// <summary>
		/// A null facet converts to null instead of an empty view model.
		/// </summary>
		public static IValueConverter FacetViewModelConverter { get; } = new FuncValueConverter<
																					RangeFilterFacet<double>,
																					DoubleFractionalDigitalRangeFacetViewModel>
																				(value => value == null
																							? null
																							: new DoubleFractionalDigitalRangeFacetViewModel(value));
		#endregion
	}
}
