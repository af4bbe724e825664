/*
 * Keeps the right margin of an average label in step with the list box's vertical scroll bar, and
 * supplies a converter that wraps double range facets in view models. The constructor loads the
 * markup and waits for the list's first scroll viewer. From then on, each change of its scroll
 * maximum sets the label margin. Pointer presses move focus to the view.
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

namespace Pelberia.Baseball.App.DataFilters
{
	public sealed partial class PitchTypeHorizontalReleaseAngleFilterView : NavigationViewBase<PitchTypeHorizontalReleaseAngleDataFilterViewModel>
	{
		private global::Avalonia.Controls.TextBlock AVGTextBlock;
		private global::Avalonia.Controls.ListBox listBox;
		private void InitializeComponent()
		{
		    AvaloniaXamlLoader.Load(this);
		    AVGTextBlock = this.FindControl<global::Avalonia.Controls.TextBlock>("AVGTextBlock");
		    listBox = this.FindControl<global::Avalonia.Controls.ListBox>("listBox");
		}

		private const double _rightMarginWithVerticalScroll = 51;
		private const double _rightMarginWithoutVerticalScroll = 41;

		public static IValueConverter FacetViewModelConverter { get; }
			= new FuncValueConverter<RangeFilterFacet<double>, DoubleFractionalDigitalRangeFacetViewModel?>(value =>
			{
				// A null facet converts to null, so the binding gets no view model.
				if (value is null)
					return null;

				return new DoubleFractionalDigitalRangeFacetViewModel(value);
			});

		public PitchTypeHorizontalReleaseAngleFilterView()
		{
			InitializeComponent();

			var subs = new CompositeDisposable();

			listBox
				.GetObservable(ListBox.ScrollProperty)
				.OfType<ScrollViewer>()
				.Take(1)
				.Subscribe(scrollViewer =>
				{
					scrollViewer
						.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
						.Subscribe(barMaximum =>
						{
							// A Y maximum above zero means the content overflows vertically and
							// the scroll bar takes room, so the wider 51 margin applies; at 0 the
							// label uses 41.
							AVGTextBlock.Margin = new(0, 0, (barMaximum.Y > 0) ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, 0);
						});
				});

			Observable
				.FromEventPattern(listBox, nameof(listBox.DetachedFromLogicalTree))
				.Take(1)
				.Subscribe(_ => subs.Dispose());
		}

		/// <summary>
		/// Taking focus here moves keyboard focus to the view when the pointer is pressed.
		/// </summary>
		private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
		{
			Focus();
		}
	}
}
