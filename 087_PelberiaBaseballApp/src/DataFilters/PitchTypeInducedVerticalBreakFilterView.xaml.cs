/*
 * Avalonia view for an induced-vertical-break filter. After loading its XAML it finds two named
 * controls, then watches the list box's scroll viewer and moves the AVG text block's right margin
 * depending on whether vertical scrolling is possible. A static converter turns range facets into
 * view models for the markup, and a pointer press moves focus to the view.
 */
using System;
using System.CodeDom.Compiler;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;
using Pelberia.Baseball.Core;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class PitchTypeInducedVerticalBreakFilterView :
        NavigationViewBase<PitchTypeInducedVerticalBreakDataFilterViewModel>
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
        /// Right margins for the AVG text block, chosen by whether the list shows a vertical scroll
        /// range.
        /// </summary>
        private const double _rightMarginWithVerticalScroll = 51d;
        private const double _rightMarginWithoutVerticalScroll = 41d;

        /// <summary>
        /// Wraps a non-null facet in a new view model, and passes null through as null.
        /// </summary>
        public static IValueConverter FacetViewModelConverter { get; } =
            new FuncValueConverter<RangeFilterFacet<double>, DoubleFractionalDigitalRangeFacetViewModel>(
                value => value != null ? new DoubleFractionalDigitalRangeFacetViewModel(value) : null);

        public PitchTypeInducedVerticalBreakFilterView()
        {
            InitializeComponent();

            CompositeDisposable subs = new CompositeDisposable();

            // Take(1) keeps only the first ScrollViewer the list box reports, so only one margin
            // subscription is made.
            listBox.GetObservable(ListBox.ScrollProperty)
                .OfType<ScrollViewer>()
                .Take(1)
                .Subscribe(scrollViewer =>
                {
                    scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                        .Subscribe(barMaximum =>
                        {
                            // A positive Y maximum means the content is taller than the viewport.
                            // For example, Y = 120 gives a margin of 51, and Y = 0 gives 41.
                            AVGTextBlock.Margin = new Thickness(0, 0, barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, 0);
                        });
                });

            Observable.FromEventPattern(listBox, "DetachedFromLogicalTree")
                .Take(1)
                .Subscribe(dataContextChangedEvent =>
                {
                    subs.Dispose();
                });
        }

        private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Moves keyboard focus to this view.
            Focus();
        }
    }
}
