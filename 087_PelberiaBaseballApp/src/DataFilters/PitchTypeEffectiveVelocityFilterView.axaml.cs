/*
 * Avalonia view that keeps a header text block's right margin in line with a list whose vertical
 * scroll bar may come and go. Once the list's scroll viewer exists, its scroll bar maximum drives
 * the margin, and both subscriptions are released together when the list leaves the logical tree.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitchTypeEffectiveVelocityFilterView : NavigationViewBase<PitchTypeEffectiveVelocityDataFilterViewModel>
{
    private global::Avalonia.Controls.TextBlock AVGTextBlock;
    private global::Avalonia.Controls.ListBox ListRoot;
    /// <summary>
    /// Must run before the constructor reads either field, since both come from named XAML
    /// controls.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        AVGTextBlock = this.FindControl<global::Avalonia.Controls.TextBlock>("AVGTextBlock");
        ListRoot = this.FindControl<global::Avalonia.Controls.ListBox>("ListRoot");
    }

    private const double _rightMarginWithVerticalScroll = 53;
    private const double _rightMarginWithoutVerticalScroll = 43;

    public PitchTypeEffectiveVelocityFilterView()
    {
        InitializeComponent();

        // Collects both subscriptions so a single dispose releases them.
        var subs = new CompositeDisposable();

        ListRoot
            .GetObservable(ListBox.ScrollProperty)
            .OfType<ScrollViewer>()
            .Take(1)
            .Subscribe(scrollViewer =>
            {
                scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                    .Subscribe(barMaximum =>
                    {
                        // Content taller than the viewport gives Y above zero, so the margin
                        // becomes 53; otherwise it becomes 43.
                        AVGTextBlock.Margin = new(0,
                            0,
                            barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll,
                            0);
                    })
                    .DisposeWith(subs);
            })
            .DisposeWith(subs);

        // Take(1) makes the dispose run once.
        Observable
            .FromEventPattern(ListRoot, nameof(DetachedFromLogicalTree))
            .Take(1)
            .Subscribe(_ => subs.Dispose());
    }

    [SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "ReSharper being ReSharper")]
    private void InputElement_OnPointerPressed(object? _,PointerPressedEventArgs _1) => Focus();
}
