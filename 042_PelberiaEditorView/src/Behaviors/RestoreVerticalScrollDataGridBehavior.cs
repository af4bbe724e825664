/*
 * Mirrors the position of a control's first vertical ScrollBar into VerticalScrollValue, and
 * restores it when that property is set from outside. The constructor wires the properties, and
 * OnLoaded finds the scroll bar once and feeds its Value and Maximum into the two properties. An
 * outside value that differs from the bar's is stored as a pending request. Each change of the
 * maximum retries that request on the UI thread, so a position beyond the current content is
 * reached once the content grows.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Pelberia.Client;

// ReSharper disable once CheckNamespace - Avalonia uses this namespace for behaviors

namespace Pelberia.Editor.View.Behaviors
{
    public class RestoreVerticalScrollDataGridBehavior : Behavior<Control>
    {
        public static readonly StyledProperty<double> VerticalScrollValueProperty =
            AvaloniaProperty.Register<RestoreVerticalScrollDataGridBehavior, double>(nameof(VerticalScrollValue), 0, defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay);

        public static readonly StyledProperty<double> MaximumVerticalScrollValueProperty =
            AvaloniaProperty.Register<RestoreVerticalScrollDataGridBehavior, double>(nameof(MaximumVerticalScrollValue), 0, defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay);

        public double VerticalScrollValue
        {
            get => GetValue(VerticalScrollValueProperty);
            set => SetValue(VerticalScrollValueProperty, value);
        }

        /// <summary>
        /// Private accessor, but the styled property behind it is what the Maximum subscription
        /// writes and the constructor observes.
        /// </summary>
        private double MaximumVerticalScrollValue
        {
            get => GetValue(MaximumVerticalScrollValueProperty);
            set => SetValue(MaximumVerticalScrollValueProperty, value);
        }

        private double? _verticalScrollValueRequest;
        private CompositeDisposable? _subscriptions;
        private ScrollBar? _verticalScrollBar;

        public RestoreVerticalScrollDataGridBehavior()
        {
            // Skip(1) drops the value emitted on subscription, so only later changes can create a
            // request.
            this.WhenAnyValue(x => x.VerticalScrollValue)
                .Skip(1)
                .Subscribe(value =>
                {
                    // Values equal to the bar's position, such as those the bar itself just
                    // pushed, create no request.
                    if (_verticalScrollBar != null &&
                        Math.Abs(_verticalScrollBar.Value - value) > double.Epsilon)
                    {
                        _verticalScrollValueRequest = value;
                    }
                });

            this.WhenAnyValue(x => x.MaximumVerticalScrollValue)
                .Skip(1)
                .Subscribe(maximum =>
                {
                    // Posted so the position is applied after the work currently running on the UI
                    // thread.
                    Dispatcher.UIThread.Post(() =>
                    {
                        if (_verticalScrollValueRequest.HasValue && _verticalScrollBar != null)
                        {
                            SetScrollPosition(_verticalScrollValueRequest.Value, maximum);
                        }
                    });
                });
        }

        private void SetScrollPosition(double value, double maximum)
        {
            // Clamped to the bar's current Maximum. The request is kept while it lies beyond the
            // maximum passed in: request 800 with maximum 500 scrolls to 500 and waits; a later
            // maximum of 1000 scrolls to 800 and clears it.
            _verticalScrollBar.SetCurrentValue(RangeBase.ValueProperty, Math.Min(value, _verticalScrollBar.Maximum));

            if (value <= maximum)
            {
                _verticalScrollValueRequest = null;
            }

            // Invokes the bar's OnScroll by name with EndScroll, so listeners of the bar's scroll
            // notification see the programmatic change as a finished scroll.
            ObjectExtensions.InvokePrivateMethod(_verticalScrollBar, "OnScroll", ScrollEventType.EndScroll);
        }

        protected override void OnDetachedFromLogicalTree()
        {
            base.OnDetachedFromLogicalTree();
            // Clearing the subscriptions makes the next OnLoaded search the visual tree again.
            _subscriptions?.Dispose();
            _subscriptions = null;
            _verticalScrollBar = null;
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();

            if (_subscriptions == null)
            {
                _subscriptions = new CompositeDisposable();

                // Requires a vertical ScrollBar among the visual descendants once loaded; First
                // throws otherwise.
                _verticalScrollBar = AssociatedObject.GetVisualDescendants().OfType<ScrollBar>().First(g => g.Orientation == Orientation.Vertical);

                _verticalScrollBar.WhenAnyValue(v => v.Value)
                    .Skip(1) // Skip the initial value
                    .Subscribe(v =>
                    {
                        VerticalScrollValue = v;
                    }).DisposeWith(_subscriptions);

                // No Skip here: the current maximum is published at once.
                _verticalScrollBar.WhenAnyValue(v => v.Maximum)
                    .Subscribe(v =>
                    {
                        MaximumVerticalScrollValue = v;
                    }).DisposeWith(_subscriptions);
            }
            else
            {
                // Re-apply the saved position when the behavior is loaded again.
                SetScrollPosition(VerticalScrollValue, 0);
            }
        }
    }
}
