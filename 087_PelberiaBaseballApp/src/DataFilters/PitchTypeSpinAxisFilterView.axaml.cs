/*
 * Shows the spin-axis filter for a pitch type and keeps the AVG text block's right margin in step
 * with the list box's vertical scroll range. Both subscriptions go into one CompositeDisposable,
 * which is disposed once the list box detaches from the logical tree. A static converter wraps
 * range facets in view models for bindings.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class PitchTypeSpinAxisFilterView : NavigationViewBase<PitchTypeSpinAxisDataFilterViewModel>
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
        /// A null facet converts to null; any other facet is wrapped in a new view model.
        /// </summary>
        public static IValueConverter FacetViewModelConverter { get; } =
            new FuncValueConverter<RangeFilterFacet<double>, DoubleFractionalDigitalRangeFacetViewModel>(value => 
                value == null ? null : new DoubleFractionalDigitalRangeFacetViewModel(value));

        // AVG text block margins
        private const double _rightMarginWithVerticalScroll = 80d;
        private const double _rightMarginWithoutVerticalScroll = 70d;
        /// <summary>
        /// Also used as the top margin.
        /// </summary>
        private const double _bottomMarginWithoutVerticalScroll = 8d;

        public PitchTypeSpinAxisFilterView()
        {
            // Must run first: it assigns listBox and AVGTextBlock, which the code below reads.
            InitializeComponent();

            var subs = new CompositeDisposable();
            
            // Only the first ScrollViewer is used. Each ScrollBarMaximum change resets the margin:
            // a maximum Y of 120 gives a right margin of 80, and 0 gives 70.
            this
                .listBox
                .GetObservable(ListBox.ScrollProperty)
                .OfType<ScrollViewer>()
                .Take(1)
                .Subscribe(scrollViewer => 
                    scrollViewer
                        .GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                        .Subscribe(barMaximum =>
                            this.AVGTextBlock.Margin =
                                new Thickness(0d, _bottomMarginWithoutVerticalScroll,
                                              barMaximum.Y > 0d
                                                  ? _rightMarginWithVerticalScroll
                                                  : _rightMarginWithoutVerticalScroll,
                                              _bottomMarginWithoutVerticalScroll))
                        .DisposeWith(subs))
                .DisposeWith(subs);

            // Runs on the first detach only and disposes the inner and outer subscriptions
            // together.
            Observable
                .FromEventPattern(this.listBox, "DetachedFromLogicalTree")
                .Take(1)
                .Subscribe(_ => subs.Dispose());
        }

        private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Any pointer press on the element moves focus to this view.
            Focus();
        }
    }
}
