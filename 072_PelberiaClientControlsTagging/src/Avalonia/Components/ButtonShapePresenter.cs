/*
 * A content control that carries a set of boolean shape flags, derives a translucent border brush
 * and publishes a change signal for auto-shrink logic. The constructor wires two ReactiveUI
 * pipelines. One watches BorderBrush and BorderOpacity and pushes a recolored SolidColorBrush into
 * the read-only BorderBrushWithOpacity. The other merges ten size, padding, alignment, border and
 * font properties into a Unit stream stored in AutoShrinkAffectingPropertyChangedObservable.
 */
using System;
using System.Reactive;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using ReactiveUI;
using System.Reactive.Linq;

namespace Pelberia.Client.Controls.Tagging.Avalonia.Components;

public class ButtonShapePresenter : ContentControl
{
    /// <summary>
    /// This is the first of eight boolean styled properties registered without a default, so each
    /// starts false; of them, this class's own code reads only IsUnderline, as one trigger of the
    /// auto-shrink stream.
    /// </summary>
    public static readonly StyledProperty<bool> IsAutoShrinkProperty =
        AvaloniaProperty.Register<ButtonShapePresenter, bool>(
            nameof(IsAutoShrink));

    public bool IsAutoShrink
    {
        get => GetValue(IsAutoShrinkProperty);
        set => SetValue(IsAutoShrinkProperty, value);
    }

    public static readonly StyledProperty<bool> IsUnderlineProperty =
        AvaloniaProperty.Register<ButtonShapePresenter, bool>(
            nameof(IsUnderline));

    public bool IsUnderline
    {
        get => GetValue(IsUnderlineProperty);
        set => SetValue(IsUnderlineProperty, value);
    }

    public static readonly StyledProperty<bool> IsManualClipProperty =
        AvaloniaProperty.Register<ButtonShapePresenter, bool>(
            nameof(IsManualClip));

    public bool IsManualClip
    {
        get => GetValue(IsManualClipProperty);
        set => SetValue(IsManualClipProperty, value);
    }

    public static readonly StyledProperty<bool> IsAutoClipProperty =
        AvaloniaProperty.Register<ButtonShapePresenter, bool>(
            nameof(IsAutoClip));

    public bool IsAutoClip
    {
        get => GetValue(IsAutoClipProperty);
        set => SetValue(IsAutoClipProperty, value);
    }

    public static readonly StyledProperty<bool> IsLabelProperty =
        AvaloniaProperty.Register<ButtonShapePresenter, bool>(
            nameof(IsLabel));

    public bool IsLabel
    {
        get => GetValue(IsLabelProperty);
        set => SetValue(IsLabelProperty, value);
    }

    public static readonly StyledProperty<bool> IsSustainedLabelProperty =
        AvaloniaProperty.Register<ButtonShapePresenter, bool>(
            nameof(IsSustainedLabel));

    public bool IsSustainedLabel
    {
        get => GetValue(IsSustainedLabelProperty);
        set => SetValue(IsSustainedLabelProperty, value);
    }

    public static readonly StyledProperty<bool> IsSustainedLabelArmedProperty =
        AvaloniaProperty.Register<ButtonShapePresenter, bool>(
            nameof(IsSustainedLabelArmed));

    public bool IsSustainedLabelArmed
    {
        get => GetValue(IsSustainedLabelArmedProperty);
        set => SetValue(IsSustainedLabelArmedProperty, value);
    }

    public static readonly StyledProperty<bool> IsShellProperty =
        AvaloniaProperty.Register<ButtonShapePresenter, bool>(
            nameof(IsShell));

    public bool IsShell
    {
        get => GetValue(IsShellProperty);
        set => SetValue(IsShellProperty, value);
    }

    /// <summary>
    /// Registered without a default, so it is 0 until set, and the derived border brush is then
    /// fully transparent even when BorderBrush is opaque.
    /// </summary>
    public static readonly StyledProperty<double> BorderOpacityProperty =
        AvaloniaProperty.Register<ButtonShapePresenter, double>(
            nameof(BorderOpacity));

    public double BorderOpacity
    {
        get => GetValue(BorderOpacityProperty);
        set => SetValue(BorderOpacityProperty, value);
    }

    /// <summary>
    /// Read-only from outside: only the constructor's pipeline calls the private setter, and
    /// SetAndRaise notifies bindings when the brush reference changes.
    /// </summary>
    public static readonly DirectProperty<ButtonShapePresenter, SolidColorBrush?> BorderBrushWithOpacityProperty =
        AvaloniaProperty.RegisterDirect<ButtonShapePresenter, SolidColorBrush?>(
            nameof(BorderBrushWithOpacity),
            o => o.BorderBrushWithOpacity);

    private SolidColorBrush? _borderBrushWithOpacity;

    public SolidColorBrush? BorderBrushWithOpacity
    {
        get => _borderBrushWithOpacity;
        private set => SetAndRaise(BorderBrushWithOpacityProperty, ref _borderBrushWithOpacity, value);
    }

    /// <summary>
    /// Carries no data, only the moment one of the watched properties changed, so a subscriber must
    /// read the current values itself; assigning another observable replaces the one built in the
    /// constructor.
    /// </summary>
    public static readonly StyledProperty<IObservable<Unit>?> AutoShrinkAffectingPropertyChangedObservableProperty =
        AvaloniaProperty.Register<ButtonShapePresenter, IObservable<Unit>?>(nameof(AutoShrinkAffectingPropertyChangedObservable));

    public IObservable<Unit>? AutoShrinkAffectingPropertyChangedObservable
    {
        get => GetValue(AutoShrinkAffectingPropertyChangedObservableProperty);
        set => SetValue(AutoShrinkAffectingPropertyChangedObservableProperty, value);
    }

    public ButtonShapePresenter()
    {
        // Example: a solid red BorderBrush with BorderOpacity 0.5 yields a new red brush at
        // opacity 0.5. A gradient or null BorderBrush maps to null, which the Where drops, so the
        // last solid-derived brush stays in place instead of being cleared.
        this.WhenAnyValue(x => x.BorderBrush, x => x.BorderOpacity, 
            (brush, opacity) => brush is SolidColorBrush b ? new SolidColorBrush(b.Color, opacity) : null)
            .Where(b => b is not null)
            .Subscribe(b => BorderBrushWithOpacity = b);

        // The selector ignores all ten change values and returns Unit.Default, so the stream says
        // only that something on this list changed; a property left off the list, such as
        // IsAutoShrink, never triggers it.
        AutoShrinkAffectingPropertyChangedObservable = this.WhenAny(x => x.Width,
            x => x.Height, x => x.Padding, x => x.HorizontalContentAlignment, x => x.BorderThickness,
            x => x.FontFamily,
            x => x.FontSize, x => x.FontStyle, x => x.FontWeight, x => x.IsUnderline,
            (_, _, _, _, _, _, _, _, _, _) => Unit.Default);
    }
}
