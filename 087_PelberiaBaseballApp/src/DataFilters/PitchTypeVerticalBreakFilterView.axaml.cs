using System.Reactive.Disposables;
using Avalonia.Markup.Xaml;
using Splat;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Views;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Pelberia.Baseball.App.Services;
using ReactiveUI;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Reactive;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class PitchTypeVerticalBreakFilterView : NavigationViewBase<PitchTypeVerticalBreakDataFilterViewModel>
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
        public PitchTypeVerticalBreakFilterView()
        {
            InitializeComponent();
            var subs = new CompositeDisposable();
            // Only the first ScrollViewer the template supplies is watched, so a later template
            // change would not be tracked.
            listBox.GetObservable(ListBox.ScrollProperty)
                .OfType<ScrollViewer>()
                .Take(1)
                .Subscribe(scrollViewer =>
                           {
                               scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                                    .Subscribe(barMaximum =>
                                               {
                                                   // A vertical maximum above zero means the rows
                                                   // overflow and a vertical scrollbar is shown. The
                                                   // caption's right margin then grows from 41 to 51,
                                                   // shifting it 10 units left.
                                                   AVGTextBlock.Margin = new Avalonia.Thickness(0, 0, barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, 0);
                                               });
                           });

            Observable.FromEventPattern(listBox, "DetachedFromLogicalTree")
                .Take(1)
                .Subscribe(_ => subs.Dispose());
        }

        private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
        {
            Focus(); //focus the control to ensure filter changes get saved.
        }

        /// <summary>
        /// A null facet gives a null view model rather than throwing. Each conversion builds a new
        /// view model.
        /// </summary>
        public static IValueConverter FacetViewModelConverter { get; } = new FuncValueConverter<RangeFilterFacet<double>, DoubleFractionalDigitalRangeFacetViewModel?>(
            value =>
            {
                if(value == null)
                {
                    return null;
                }

                return new DoubleFractionalDigitalRangeFacetViewModel(value);
            });
    }
}
