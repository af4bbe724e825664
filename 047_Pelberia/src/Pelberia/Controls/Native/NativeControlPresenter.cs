/*
 * Hosts a native control on an Avalonia control's area. The native control comes from a handler
 * obtained lazily through the INativeControlHandlerService registered with Splat. It is created
 * when the presenter is attached to the visual tree, optionally after Delay, and destroyed when it
 * leaves the logical tree. Bounds changes and visibility changes of the presenter and its visual
 * ancestors are pushed into two subjects. After ThrottleOnUI, these drive Resize and SetVisibility
 * calls on the handler. Failures from handler lookup or creation are stored in _error, and Render
 * then paints an error panel instead.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using Splat;

namespace Pelberia.Controls.Native
{
    public class NativeControlPresenter : Control
    {
        /// <summary>
        /// Created once on first successful access to Handler and reused for create, resize,
        /// visibility and destroy.
        /// </summary>
        private INativeControlHandler? _handler;
        private object? _nativeControl = null;
        private object? _controlToken = "";
        private Exception? _error = null;

        /// <summary>
        /// Each signal here is turned into a single resize after throttling.
        /// </summary>
        private ISubject<System.Reactive.Unit> _boundsChangedSubject = new Subject<System.Reactive.Unit>();
        /// <summary>
        /// Each signal here leads to a visibility recomputation, filtered so only changes reach the
        /// handler.
        /// </summary>
        private ISubject<System.Reactive.Unit> _visibilityChangedSubject = new Subject<System.Reactive.Unit>();

        public TimeSpan Delay { get; set; } = TimeSpan.Zero;

        public object? NativeControl => _nativeControl;

        /// <summary>
        /// The token is baked into the handler lookup, so it is frozen once a handler exists.
        /// </summary>
        public object? ControlToken
        {
            get => _controlToken;
            set
            {
                if (_handler is not null)
                    throw new NotSupportedException("Can't set the token after handler is created!!!");
                _controlToken = value;
            }
        }

        protected Window? RootWindow => VisualRoot as Window;

        /// <summary>
        /// Lazy lookup: on failure the error is recorded and null is returned. The next access
        /// tries again because _handler is still null. A missing service also ends in the catch,
        /// since the call on it throws.
        /// </summary>
        protected INativeControlHandler? Handler
        {
            get
            {
                if (_handler is null)
                {
                    try
                    {
                        var service = Locator.Current.GetService<INativeControlHandlerService>();
                        _handler = service.FindHandler(
                            RootWindow,
                            this,
                            service.CreateToken(GetType(), ControlToken));
                    }
                    catch (Exception e)
                    {
                        _error = e;
                        System.Diagnostics.Trace.TraceError("Get INativeControlHandlerService failed with {0}", e);
                    }
                }

                return _handler;
            }
        }

        private IDisposable? subscriptions = null;

        public NativeControlPresenter()
        {
            // Each throttled bounds notification resizes the native control, using the current
            // Bounds.
            _boundsChangedSubject
            .ThrottleOnUI()
            .Select(_ => NativeControl is not null && IsAttached() 
                ? this.GetTransformedBounds()?.Bounds ?? default
                : default)
            .Subscribe(_ => NativeControlResize());

            // Notifications are mapped to the desired visibility, or null when there is no native
            // control or the presenter is detached. DistinctUntilChanged lets only changes reach
            // NativeControlSetVisibility.
            _visibilityChangedSubject
            .ThrottleOnUI()
            .Select(_ => NativeControl is not null && IsAttached() 
                ? ShouldNativeControlBeVisible() 
                : (bool?)default)
            .DistinctUntilChanged()
            .Subscribe(v => NativeControlSetVisibility());

            // These constructor subscriptions last for the presenter's lifetime, unlike the
            // per-attachment ones added in OnAttachedToVisualTree.
            this.GetObservable(IsVisibleProperty).Subscribe(_ => NotifyVisibilityChanged());
            this.GetObservable(BoundsProperty).Subscribe(_ => NotifyBoundsChanged());
        }

        private void NotifyBoundsChanged()
        {
            _boundsChangedSubject.OnNext(Unit.Default);
        }

        private void NotifyVisibilityChanged()
        {
            _visibilityChangedSubject.OnNext(Unit.Default);
        }

        protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnAttachedToLogicalTree(e);
        }

        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromLogicalTree(e);
            // Destruction is tied to the logical tree, so a visual-only detach hides the native
            // control but keeps it.
            NativeControlDestory();
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            // Ancestors are captured at attach time because IsEffectivelyVisible depends on their
            // IsVisible. Reparenting goes through detach and attach, which rebuilds this list.
            var visualAncestors = this.GetSelfAndVisualAncestors().ToArray();
            var compositeDisposable = new CompositeDisposable();
            foreach (var control in visualAncestors)
            {
                compositeDisposable.Add(control.GetObservable(IsVisibleProperty)
                .Subscribe(_ => NotifyVisibilityChanged()));
            }

            compositeDisposable.Add(
                this.GetObservable(BoundsProperty)
                .Subscribe(_ => NotifyBoundsChanged()));

            // These are disposed on visual detach, so subscriptions on old ancestors don't outlive
            // the attachment.
            subscriptions = compositeDisposable;

            if (_nativeControl == null)
            {
                // A native control that survived a visual detach is reused rather than recreated.
                ScheduleNativeControlCreate();
            }
        }

        private void ScheduleNativeControlCreate()
        {
            // With zero delay, creation is synchronous. Otherwise a one-shot timer hops back to
            // the UI thread. NativeControlCreate rechecks IsAttached there, so a detach during the
            // delay skips creation.
            if (Delay == TimeSpan.Zero)
            {
                NativeControlCreate();
            }
            else
            {
                Observable.Timer(Delay)
                .Take(1)
                .ObserveOnUI()
                .Subscribe(t =>
                {
                    Dispatcher.UIThread.VerifyAccess();
                    NativeControlCreate();
                });
            }
        }

        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {

            subscriptions?.Dispose();
            subscriptions = null;
            base.OnDetachedFromVisualTree(e);
            // Once detached, the visibility pipeline maps to null. If it was true before, the
            // change passes DistinctUntilChanged, and the native control is told to hide.
            NotifyVisibilityChanged();
        }

        public virtual void NativeControlCreate()
        {
            if (IsAttached() && _nativeControl == null)
            {
                // If Handler is null, creation returns null and _nativeControl stays null, so a
                // later attach tries again.
                _nativeControl = NativeControlCreate(RootWindow!, this);
                // The new native control is immediately sized and shown or hidden to match the
                // current state.
                NotifyBoundsChanged();
                NotifyVisibilityChanged();
            }
        }

        public virtual object? NativeControlCreate(Window mainWindow, NativeControlPresenter control)
        {
            try
            {
                // Exceptions from the handler are stored for Render rather than propagated.
                return Handler?.Create(mainWindow, control);
            }
            catch (Exception e)
            {
                _error = e;
                System.Diagnostics.Trace.TraceError("NativeControlCreate failed with {0}", e);
            }

            return null;
        }

        public virtual void NativeControlDestory()
        {
            if (_nativeControl != null)
            {
                // _handler must exist here because a non-null native control was only ever
                // produced through it.
                _handler!.Destroy(_nativeControl);
                _nativeControl = null;
            }
        }

        public virtual void NativeControlResize()
        {
            NativeControlResize(Bounds);
        }

        public virtual void NativeControlResize(Rect bounds)
        {
            // Resize requests are dropped while detached or before creation.
            if (IsAttached() && _nativeControl != null)
            {
                _handler!.Resize(_nativeControl, bounds);
            }
        }

        private bool IsAttached()
        {
            // Both trees must report attachment; either one alone is not enough.
            return this.IsAttachedToVisualTree() && ((ILogical)this).IsAttachedToLogicalTree;
        }

        public override void Render(DrawingContext context)
        {
            base.Render(context);
            if (_error is not null)
            {
                context.FillRectangle(Brushes.WhiteSmoke, new Rect(Bounds.Size));
                // This draws a red, 5-radius rounded border inset 5 on the left and top and 15 on
                // the right and bottom. Example: 200x100 bounds give a 180x80 rectangle at (5,5).
                context.DrawRectangle(new Pen(Brushes.Red, 2), new Rect(Bounds.Size).Deflate(new Thickness(5, 5, 15, 15)), 5);
                var formatted = new FormattedText($"Native presenter {GetType().Name}:{ControlToken} produced a error:\n{_error.Message}", System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight, Typeface.Default, 12, Brushes.Red)
                {
                    TextAlignment = TextAlignment.Center
                };
                context.DrawText(formatted, new Point(10, 10));
            }
        }

        /// <summary>
        /// IsEffectivelyVisible accounts for ancestors, which is why their IsVisible changes are
        /// observed.
        /// </summary>
        private bool ShouldNativeControlBeVisible() => IsAttached() && IsEffectivelyVisible;

        public virtual void NativeControlSetVisibility() => NativeControlSetVisibility(ShouldNativeControlBeVisible());

        public virtual void NativeControlSetVisibility(bool isVisible)
        {
            if (_nativeControl != null)
            {
                _handler!.SetVisibility(_nativeControl, isVisible);
                // A control that has just been shown is resized so it matches bounds that may have
                // changed while it was hidden.
                if (isVisible)
                {
                    NativeControlResize();
                }
            }
        }
    }
}
