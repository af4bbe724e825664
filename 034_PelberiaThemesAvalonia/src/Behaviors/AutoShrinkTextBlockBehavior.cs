/*
 * Shrinks an attached TextBlock's font one point at a time until its text fits. Setting
 * OriginalFontSize, toggling IsAutoShrinkEnabled or a tick from AffectingPropertyChangedObservable
 * restores the original size and, when enabled, arms _nextFontSize. Each later LayoutUpdated of
 * the TextBlock then runs ShrinkIfNeeded, which lowers the size by one point while the last line
 * still does not fit. Changing FontSize causes another layout pass, so the steps repeat until the
 * text fits or the floor is reached, and clearing _nextFontSize ends the loop.
 */
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using ReactiveUI;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using System;
using Pelberia.Themes.Avalonia;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class AutoShrinkTextBlockBehavior :  Behavior<TextBlock>
{
    /// <summary>
    /// Floor for shrinking: a size is applied only while it stays above this value, so starting
    /// from 12 the smallest size ever set is 7.
    /// </summary>
    private const double MinFontSize = 6;

    public static readonly StyledProperty<IObservable<Unit>> AffectingPropertyChangedObservableProperty =
        AvaloniaProperty.Register<AutoShrinkTextBlockBehavior, IObservable<Unit>>(
            nameof(AffectingPropertyChangedObservable));

    public static readonly DirectProperty<AutoShrinkTextBlockBehavior, double> OriginalFontSizeProperty =
        AvaloniaProperty.RegisterDirect<AutoShrinkTextBlockBehavior, double>(
            nameof(OriginalFontSize),
            o => o.OriginalFontSize,
            (behavior, size) => behavior.OriginalFontSize = size);

    public static readonly DirectProperty<AutoShrinkTextBlockBehavior, bool> IsAutoShrinkEnabledProperty =
        AvaloniaProperty.RegisterDirect<AutoShrinkTextBlockBehavior, bool>(
            nameof(IsAutoShrinkEnabled),
            o => o.IsAutoShrinkEnabled,
            (behavior, isEnabled) => behavior.IsAutoShrinkEnabled = isEnabled);

    /// <summary>
    /// Size to try on the next layout pass; null means no shrink pass is running and LayoutUpdated
    /// changes nothing.
    /// </summary>
    private double? _nextFontSize;
    private double _originalFontSize = 12;
    /// <summary>
    /// Holds the LayoutUpdated subscription; it is replaced on every attach and disposed on detach.
    /// </summary>
    private CompositeDisposable _disposables = new();
    private readonly SerialDisposable _affectingSubscription = new();
    private bool _isAutoShrinkEnabled;

    public IObservable<Unit> AffectingPropertyChangedObservable
    {
        get => GetValue(AffectingPropertyChangedObservableProperty);
        set => SetValue(AffectingPropertyChangedObservableProperty, value);
    }

    public double OriginalFontSize
    {
        get => _originalFontSize;
        set => SetAndRaise(OriginalFontSizeProperty, ref _originalFontSize, value);
    }

    public bool IsAutoShrinkEnabled
    {
        get => _isAutoShrinkEnabled;
        set => SetAndRaise(IsAutoShrinkEnabledProperty, ref _isAutoShrinkEnabled, value);
    }

    /// <summary>
    /// GetObservable also reports the current value on subscribe, so each handler runs once here;
    /// with no AssociatedObject yet they return without effect.
    /// </summary>
    public AutoShrinkTextBlockBehavior()
    {
        this.GetObservable(OriginalFontSizeProperty)
            .Subscribe(OnOriginalFontSizeChanged);
        this.GetObservable(IsAutoShrinkEnabledProperty)
            .Subscribe(OnIsAutoShrinkEnabledChanged);
        this.GetObservable(AffectingPropertyChangedObservableProperty)
            .Subscribe(OnAffectingPropertyChangedObservableChanged);
    }

    /// <summary>
    /// Each new observable replaces the previous subscription, which is disposed when the
    /// observable is replaced.
    /// </summary>
    private void OnAffectingPropertyChangedObservableChanged(IObservable<Unit> a)
    {
        _affectingSubscription.Disposable = AffectingPropertyChangedObservable?
            .Subscribe(OnAffectingPropertyChanged);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        var assocObject = AssociatedObject;
        if (assocObject == null)
        {
            return;
        }

        // The subscription to AffectingPropertyChangedObservable is kept separately and renewed here.
        _disposables?.Dispose();
        _disposables = new CompositeDisposable();
        OnAffectingPropertyChangedObservableChanged(AffectingPropertyChangedObservable);

        // Every layout pass of the TextBlock runs one shrink step. Attaching does not arm
        // _nextFontSize, so no step changes the size until one of the three triggers fires after
        // attach.
        Observable
            .FromEventPattern(h => assocObject.LayoutUpdated += h, h => assocObject.LayoutUpdated -= h)
            .Subscribe(_ =>
            {
                ShrinkIfNeeded();
            })
            .DisposeWith(_disposables);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        _disposables?.Dispose();
        _affectingSubscription.Disposable = null;
    }

    private void OnOriginalFontSizeChanged(double originalFontSize)
    {
        ResetFontSizeOrStartShrinking();
    }

    private void OnIsAutoShrinkEnabledChanged(bool obj)
    {
        ResetFontSizeOrStartShrinking();
    }

    private void OnAffectingPropertyChanged(Unit _)
    {
        ResetFontSizeOrStartShrinking();
    }

    /// <summary>
    /// Restores OriginalFontSize even when shrinking is disabled, so turning the feature off undoes
    /// an earlier shrink; when enabled it also arms _nextFontSize so the next layout pass measures
    /// from the original size.
    /// </summary>
    private void ResetFontSizeOrStartShrinking()
    {
        if (AssociatedObject == null)
        {
            return;
        }

        AssociatedObject.FontSize = OriginalFontSize;
        if (IsAutoShrinkEnabled)
        {
            AssociatedObject.FontSize = OriginalFontSize;
            _nextFontSize = OriginalFontSize;
        }
    }

    private void ShrinkIfNeeded()
    {
        if (_nextFontSize == null)
        {
            return;
        }

        // Missing layout or text leaves _nextFontSize armed, so the pass resumes on a later
        // layout.
        if (AssociatedObject?.TextLayout == null || AssociatedObject.Text == null)
        {
            return;
        }

        // A hidden TextBlock also keeps the pass pending until it is visible and laid out again.
        if (!AssociatedObject.IsEffectivelyVisible)
        {
            return;
        }

        // Only the last text line is tested; with no lines at all the pass stays pending.
        var line = AssociatedObject.TextLayout.TextLines.LastOrDefault();
        if (line == null)
        {
            return;
        }

        if (line.DoesNotFit())
        {
            // Example: starting from 12 with text that keeps overflowing, sizes 11, 10, 9, 8 and 7
            // are applied on successive layouts; the next step reaches 6, which is not above
            // MinFontSize, so the pass stops and the size stays at 7.
            _nextFontSize -= 1;
            if (_nextFontSize > MinFontSize)
            {
                AssociatedObject.FontSize = _nextFontSize.Value;
            }
            else
            {
                _nextFontSize = null;
            }
        }
        else
        {
            // The text fits at the current size, so the pass ends and later layouts leave the size
            // alone until the next reset.
            _nextFontSize = null;
        }
    }
}
