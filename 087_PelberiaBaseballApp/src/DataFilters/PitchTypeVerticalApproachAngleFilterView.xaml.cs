/*
 * Builds a filter view from its XAML and keeps the AVG text block's right margin in step with
 * whether the list box can scroll vertically. The constructor waits for the list box's scroll
 * viewer and then watches its scroll bar maximum. A static converter wraps range facets in view
 * models for bindings, and a pointer press moves focus to the view.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using Pelberia.Views;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class PitchTypeVerticalApproachAngleFilterView : NavigationViewBase<PitchTypeVerticalApproachAngleDataFilterViewModel>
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
        /// The 10-unit wider right margin is used only while vertical scrolling is possible.
        /// </summary>
        private const double _rightMarginWithVerticalScroll = 80d;
        private const double _rightMarginWithoutVerticalScroll = 70d;
        private const double _bottomMarginWithoutVerticalScroll = 8d;

        public PitchTypeVerticalApproachAngleFilterView()
        {
            InitializeComponent();

            CompositeDisposable subs = new CompositeDisposable();

            // Take(1) keeps only the first ScrollViewer, so later changes to the Scroll property
            // are ignored.
            listBox
                .GetObservable(ListBox.ScrollProperty)
                .OfType<ScrollViewer>()
                .Take(1)
                .Subscribe(scrollViewer =>
                {
                    // A maximum Y above zero means the content overflows vertically; for example,
                    // a Y of 0 gives a margin of (0, 8, 70, 8).
                    scrollViewer
                        .GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                            .Subscribe(barMaximum => AVGTextBlock.Margin = new Thickness(0, 8, barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, 8));
                });

            Observable
                .FromEventPattern(listBox, "DetachedFromLogicalTree")
                .Take(1)
                .Subscribe(_ => subs.Dispose());
        }

        public static IValueConverter FacetViewModelConverter { get; } =
            new FuncValueConverter<RangeFilterFacet<double>, DoubleFractionalDigitalRangeFacetViewModel>(value =>
        {
            // A null facet yields null instead of a view model.
            if (value == null)
                return null;

            return new DoubleFractionalDigitalRangeFacetViewModel(value);
        });

        private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
        {
            Focus();
        }
    }
}
