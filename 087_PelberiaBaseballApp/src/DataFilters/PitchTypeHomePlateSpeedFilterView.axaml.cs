/*
 * Avalonia view for a pitch-type home-plate speed filter that shifts the AVGTextBlock's right
 * margin depending on whether the list box shows a vertical scroll bar. The constructor loads the
 * markup, waits for the list box's scroll viewer, and updates the margin whenever its scroll range
 * changes. That subscription is disposed when the list box leaves the logical tree. Pointer
 * presses move focus onto the view.
 */
using Avalonia.Markup.Xaml;
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitchTypeHomePlateSpeedFilterView : NavigationViewBase<PitchTypeHomePlateSpeedDataFilterViewModel>
{
    private global::Avalonia.Controls.TextBlock AVGTextBlock;
    private global::Avalonia.Controls.ListBox listBox;
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        AVGTextBlock = this.FindControl<global::Avalonia.Controls.TextBlock>("AVGTextBlock");
        listBox = this.FindControl<global::Avalonia.Controls.ListBox>("listBox");
    }

    private const double _rightMarginWithVerticalScroll    =  83;

    private const double _rightMarginWithoutVerticalScroll =  73;
    private const double _bottomMarginWithoutVerticalScroll = 8;

    public PitchTypeHomePlateSpeedFilterView()
    {
        InitializeComponent();

        var subs = new CompositeDisposable();
        // Take(1) means only the first ScrollViewer reported here is tracked.
        listBox.GetObservable(ListBox.ScrollProperty)
               .OfType<ScrollViewer>()
               .Take(1)
               .Subscribe(scrollViewer =>
               {
                   subs.Add(scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                               .Subscribe(barMaximum =>
                               {
                                   // A ScrollBarMaximum.Y above zero means content overflows
                                   // vertically, so the right margin widens from 73 to 83.
                                   AVGTextBlock.Margin = new Thickness(
                                       0,
                                       _bottomMarginWithoutVerticalScroll,
                                       barMaximum.Y > 0
                                           ? _rightMarginWithVerticalScroll
                                           : _rightMarginWithoutVerticalScroll,
                                       _bottomMarginWithoutVerticalScroll);
                               }));
               });

        Observable.FromEventPattern(listBox, "DetachedFromLogicalTree")
            .Take(1)
            .Subscribe(_ =>
            {
                // Ends the scroll-range subscription added to subs above.
                subs.Dispose();
            });
    }

    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        Focus(); //Ensure the focus is out of TextBoxes
    }
}
