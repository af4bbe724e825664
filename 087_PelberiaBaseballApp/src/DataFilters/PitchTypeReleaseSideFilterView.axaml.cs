/*
 * Avalonia view for a release-side range filter that keeps the AVG label's right margin in line
 * with vertical scrolling. The constructor loads the markup, binds the named controls, then
 * watches the list box's first scroll viewer. When the scroll bar maximum changes, the label's
 * margin is recalculated. A static converter wraps range facets in view models, and a pointer
 * handler takes focus.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class PitchTypeReleaseSideFilterView : NavigationViewBase<PitchTypeReleaseSideDataFilterViewModel>
    {
        private global::Avalonia.Controls.TextBlock AVGTextBlock;
        private global::Avalonia.Controls.ListBox listBox;

        /// <summary>
        /// Both fields stay null until this runs, because they are looked up by name after the
        /// markup loads.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            AVGTextBlock = this.FindControl<global::Avalonia.Controls.TextBlock>("AVGTextBlock");
            listBox = this.FindControl<global::Avalonia.Controls.ListBox>("listBox");
        }

        /// <summary>
        /// These are the label's right margins: 80 when vertical scrolling is possible and 70 when
        /// it is not. The 8 is used for both top and bottom.
        /// </summary>
        private const double _rightMarginWithVerticalScroll = 80;
        private const double _rightMarginWithoutVerticalScroll = 70;
        private const double _bottomMarginWithoutVerticalScroll = 8;

        /// <summary>
        /// A null facet converts to null. Otherwise each conversion builds a new view model.
        /// </summary>
        public static IValueConverter FacetViewModelConverter { get; } = new FuncValueConverter<RangeFilterFacet<double>, DoubleFractionalDigitalRangeFacetViewModel>(value => value is null ? null : new DoubleFractionalDigitalRangeFacetViewModel(value));
        public PitchTypeReleaseSideFilterView()
        {
            // This must run before the subscription below, since listBox is null until then.
            // Take(1) reacts only to the first ScrollViewer. A ScrollBarMaximum.Y of 0 means the
            // content fits, so the right margin is 70; a value of 120 gives 80.
            InitializeComponent();

            // Change padding depending on vertical scroll bar visibility
            listBox.GetObservable(ListBox.ScrollProperty)
                .OfType<ScrollViewer>().Take(1)
                .Subscribe(scrollViewer => scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                    .Subscribe(barMaximum => AVGTextBlock.Margin = new Thickness(0, _bottomMarginWithoutVerticalScroll, barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, _bottomMarginWithoutVerticalScroll)));
        }
        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Event handler")]
        private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
        {
            // Move focus in order to reset validation state for TextBox controls
            Focus();
        }
    }
}
