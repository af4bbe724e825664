/*
 * Keeps an average label beside a list box and widens the label's right margin when the list gets
 * a vertical scroll bar. The constructor loads the markup and then watches the list's scroll
 * viewer. A static converter turns a range facet into its view model for bindings.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Views;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed partial class PitchTypeReleaseHeightFilterView : NavigationViewBase<PitchTypeReleaseHeightDataFilterViewModel>
	{
		private global::Avalonia.Controls.TextBlock AVGTextBlock;
		private global::Avalonia.Controls.ListBox listBox;
		private void InitializeComponent()
		{
		    AvaloniaXamlLoader.Load(this);
		    AVGTextBlock = this.FindControl<global::Avalonia.Controls.TextBlock>("AVGTextBlock");
		    listBox = this.FindControl<global::Avalonia.Controls.ListBox>("listBox");
		}

		/// <summary>
		/// The label's right margin is 80 when the list can scroll vertically and 70 when it
		/// cannot.
		/// </summary>
		private const double _rightMarginWithVerticalScroll = 80;
		private const double _rightMarginWithoutVerticalScroll = 70;
		private const double _bottomMarginWithoutVerticalScroll = 8;

		public PitchTypeReleaseHeightFilterView()
		{
			InitializeComponent();

			var subs = new CompositeDisposable();

			// Take(1) means only the first scroll viewer the list reports is watched.
			listBox.GetObservable(ListBox.ScrollProperty)
				.OfType<ScrollViewer>()
				.Take(1)
				.Subscribe(scrollViewer => scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty) // Grab the maximum vertical value - it will be 0 if there is no scroll bar - and change the margin to accomodate.
					.Subscribe(barMaximum =>
					{
						// For example, a vertical maximum of 120 gives a margin of (0, 8, 80, 8),
						// and a maximum of 0 gives (0, 8, 70, 8).
						AVGTextBlock.Margin = new Avalonia.Thickness(0, _bottomMarginWithoutVerticalScroll, barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, _bottomMarginWithoutVerticalScroll);
					}));

			// Dispose of the subscription when the ListBox gets removed from the logical tree.
			Observable.FromEventPattern(listBox, nameof(DetachedFromLogicalTree))
				.Take(1)
				.Subscribe(_ => subs.Dispose());
		}

		private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
		{
			// Pressing anywhere on the view moves keyboard focus to the view itself.
			Focus();
		}

		public static IValueConverter FacetViewModelConverter { get; } = new FuncValueConverter<RangeFilterFacet<double>?, DoubleFractionalDigitalRangeFacetViewModel?>(value =>
		{
			// A null facet becomes a null view model.
			if (value == null)
			{
				return null;
			}

			return new DoubleFractionalDigitalRangeFacetViewModel(value);
		});
	}
}
