using Avalonia.Markup.Xaml;
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Media;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Views;
using Pelberia.Baseball.Core.ViewModels.DataFilters;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class PitchTypeSpinRateFilterView : NavigationViewBase<PitchTypeSpinRateDataFilterViewModel>
    {
        private global::Avalonia.Controls.ListBox listBox;

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            listBox = this.FindControl<global::Avalonia.Controls.ListBox>("listBox");
        }

        private const double _rightMarginWithVerticalScroll = 51d;
        private const double _rightMarginWithoutVerticalScroll = 41d;

        public PitchTypeSpinRateFilterView()
        {
            InitializeComponent();

            var subs = new System.Reactive.Disposables.CompositeDisposable();

            // Only the first ScrollViewer is watched; a later template change is not followed.
            listBox.GetObservable(ListBox.ScrollProperty)
                .OfType<ScrollViewer>()
                .Take(1)
                .Subscribe(scrollViewer =>
                {
                    // ScrollBarMaximum.Y is above zero only when the items overflow vertically;
                    // the AVG header then gets 51 instead of 41 right margin, 10 more while the
                    // scroll bar shows.
                    scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                        .Subscribe(barMaximum => AVGTextBlock.Margin = new Thickness(0, 0, barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, 0));
                });

            Observable.FromEventPattern(listBox, "DetachedFromLogicalTree").Take(1).Subscribe(_ => { subs.Dispose(); });
        }

        /// <summary>
        /// Clicking the background moves focus to the view itself.
        /// </summary>
        private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e) { Focus(NavigationMethod.Unspecified); }
    }
}
