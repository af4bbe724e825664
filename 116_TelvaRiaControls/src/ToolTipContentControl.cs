/*
 * A content control that carries an extra enabled flag and tooltip content as styled properties.
 * It also swallows pointer presses on one named template part. When the template is applied, it
 * looks up PART_DisabledLayer and attaches a handler that marks every press there as handled. That
 * keeps the press from bubbling to ancestors.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;

namespace TelvaRia.Controls;

public sealed class ToolTipContentControl : ContentControl
{
    public static readonly StyledProperty<bool> IsEnabledExProperty = AvaloniaProperty.Register<ToolTipContentControl, bool>(nameof(IsEnabledEx));
        
    public static readonly StyledProperty<object?> ToolTipTextProperty = AvaloniaProperty.Register<ToolTipContentControl, object?>(nameof(ToolTipText), null);
        
    private const string PART_DisabledLayer = "PART_DisabledLayer";

    public bool IsEnabledEx
    {
        get => GetValue(IsEnabledExProperty);
        set => SetValue(IsEnabledExProperty, value);
    }
        
    public object ToolTipText
    {
        get => GetValue(ToolTipTextProperty);
        set => SetValue(ToolTipTextProperty, value);
    }
        
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // The template must contain an element with this name, because the result is used without
        // a null check.
        var disabledLayer = e.NameScope.Find<Control>(PART_DisabledLayer);

        // Detaching before attaching keeps the handler registered once if the same layer is handed
        // back by a later template application.
        disabledLayer.PointerPressed -= OnPointerPressed;
        disabledLayer.PointerPressed += OnPointerPressed;
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Marking the event handled stops the routed press from reaching parent controls.
        e.Handled = true;
    }
}
