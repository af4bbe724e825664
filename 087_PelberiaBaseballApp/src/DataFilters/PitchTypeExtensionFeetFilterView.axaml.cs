/*
 * Avalonia view that loads its XAML, finds a text block and a list box, and keeps the text block's
 * right margin matched to whether the list box's scroll viewer can scroll vertically. Both
 * subscriptions that drive this share one disposable group, which is released once the list box
 * leaves the logical tree. The view also supplies a converter from range facets to view models.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using System;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Media;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitchTypeExtensionFeetFilterView : Pelberia.Views.NavigationViewBase<PitchTypeExtensionFeetDataFilterViewModel>
{
    private global::Avalonia.Controls.TextBlock AVGTextBlock;
    private global::Avalonia.Controls.ListBox listBox;
    /// <summary>
    /// The constructor must call this first, since its subscriptions dereference both fields.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        AVGTextBlock = this.FindControl<global::Avalonia.Controls.TextBlock>("AVGTextBlock");
        listBox = this.FindControl<global::Avalonia.Controls.ListBox>("listBox");
    }

    /// <summary>
    /// When the vertical scroll maximum is above zero, for example 120, the right margin is 80; at
    /// 0 it is 70. Top and bottom stay 8.
    /// </summary>
    private const double _rightMarginWithVerticalScroll = 80.0;
    private const double _rightMarginWithoutVerticalScroll = 70.0;
    private const double _bottomMarginWithoutVerticalScroll = 8.0;
    

    public static IValueConverter FacetViewModelConverter { get; } = new FuncValueConverter<RangeFilterFacet<double>, DoubleFractionalDigitalRangeFacetViewModel?>(value =>
    {
        // A null facet converts to null; otherwise each conversion wraps the facet in a new view
        // model.
        if (value is null)
            return null;
        return new DoubleFractionalDigitalRangeFacetViewModel(value);
    });

    public PitchTypeExtensionFeetFilterView()
    {
        this.InitializeComponent();

        // Both subscriptions join this group, so one Dispose ends them. Only the first scroll
        // viewer the list box reports is tracked.
        var subs = new CompositeDisposable();

        // rather overly complex way to register for scrollbarMaximum is available so we can base margin of avg text block on it
        listBox
            .GetObservable(ListBox.ScrollProperty)
            .OfType<ScrollViewer>()
            .Take(1)
            .Subscribe( scrollViewer => scrollViewer
                .GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                .Subscribe( barMaximum => {
                    AVGTextBlock.Margin = new Thickness(0, _bottomMarginWithoutVerticalScroll, barMaximum.Y > 0.0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, _bottomMarginWithoutVerticalScroll);
                })
                .DisposeWith(subs)
            )
            .DisposeWith(subs);
        // might not be necessary to do this because the view could die when the ScrollViewer dies, but I think not because of binding loops etc
        Observable.FromEventPattern(listBox, nameof(listBox.DetachedFromLogicalTree))
            .Take(1)
            .Subscribe( _ => subs.Dispose() );
    }

    /// <summary>
    /// Pulls keyboard focus onto the view itself when a pointer press reaches this handler.
    /// </summary>
    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        Focus();
    }
}
