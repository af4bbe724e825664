/*
 * Keeps a control flush against chosen edges of its parent by shifting its Margin to cancel out
 * any gap that appears. On attach it subscribes to the control's Bounds, which WhenAnyValue
 * reports at once and again on every change. Each report recomputes all four margin sides. The
 * subscription is held in a disposable collection that is disposed on detach.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Pelberia.Themes.Avalonia;
using Avalonia.VisualTree;
using System;
using System.Reactive.Disposables;

namespace Pelberia.Editor.View.Infrastructure.Behaviors
{
    /// <summary>
    ///     Change the margin on any suitable direction to keep the control docked while inside the parent
    /// </summary>
    public class ChangeMarginToKeepDockedBehavior : Behavior<Control>
    {
        private readonly CompositeDisposable _disposables = new();

        public bool KeepDockedLeft { get; set; }
        public bool KeepDockedRight { get; set; }
        public bool KeepDockedTop { get; set; }
        public bool KeepDockedBottom { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject is { } control)
            {
                control.WhenAnyValue( x => x.Bounds )
                    .Subscribe( OnBoundsChanged )
                    .DisposeWith( _disposables );
            }
        }

        protected override void OnDetaching()
        {
            _disposables.Dispose();
            base.OnDetaching();
        }

        private void OnBoundsChanged( Rect bounds )
        {
            if (AssociatedObject is not { } associatedObject)
            {
                return;
            }

            var margin = associatedObject.Margin;
            // A left or top offset from the parent is subtracted from the margin: with Margin.Left
            // 10 and Bounds.Left 25, the new left margin is -15, which moves the control 25 units
            // left.
            var left = KeepDockedLeft && Math.Abs( bounds.Left ) > double.Epsilon
                ? margin.Left - bounds.Left
                : margin.Left;
            var top = KeepDockedTop && Math.Abs( bounds.Top ) > double.Epsilon
                ? margin.Top - bounds.Top
                : margin.Top;
            // Right and Bottom use the gap between the control and the parent's right and
            // bottom edges.
            var parent = associatedObject.GetVisualParent();
            // With no visual parent both gaps are zero, so the right and bottom margins stay as
            // they are; otherwise, for example, parent width 200 and Bounds.Right 180 give
            // gapRight 20, and a right margin of 0 becomes -20.
            var gapRight = parent is null ? 0 : parent.Bounds.Width - bounds.Right;
            var gapBottom = parent is null ? 0 : parent.Bounds.Height - bounds.Bottom;
            var right = KeepDockedRight && Math.Abs( gapRight ) > double.Epsilon
                ? margin.Right - gapRight
                : margin.Right;
            var bottom = KeepDockedBottom && Math.Abs( gapBottom ) > double.Epsilon
                ? margin.Bottom - gapBottom
                : margin.Bottom;

            // Set margin on changes only to avoid cycling through NotifyPropertyChanged
            if (!new Thickness( left, top, right, bottom ).NearEquals( margin ))
            {
                associatedObject.Margin = new Thickness( left, top, right, bottom );
            }
        }
    }
}
