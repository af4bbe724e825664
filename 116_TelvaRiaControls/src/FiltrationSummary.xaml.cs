/*
 * User control with apply and cancel actions. The commands are styled properties, and the captions
 * are direct properties with backing fields. The constructor loads the XAML first and then assigns
 * default captions through the setters, which raise change notifications.
 */
namespace TelvaRia.Controls;

public class FilterActionButtons : Avalonia.Controls.UserControl
{
    public FilterActionButtons()
    {
        InitializeComponent();
        // The defaults are assigned after the XAML load, and any later assignment by a caller
        // replaces them.
        ApplyCaption = "Apply";
        CancelCaption = "Cancel";
    }

    private void InitializeComponent()
    {
        Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }


    /// <summary>
    /// As a styled property, the value lives in Avalonia's property store rather than a field, so
    /// styles and bindings can supply it; it defaults to null.
    /// </summary>
    public static readonly Avalonia.StyledProperty<System.Windows.Input.ICommand?> ApplyCommandProperty =
        Avalonia.AvaloniaProperty.Register<FilterActionButtons, System.Windows.Input.ICommand?>(nameof(ApplyCommand));

    public System.Windows.Input.ICommand? ApplyCommand
    {
        get => GetValue(ApplyCommandProperty);
        set => SetValue(ApplyCommandProperty, value);
    }

    public static readonly Avalonia.DirectProperty<FilterActionButtons, string> ApplyCaptionProperty
        = Avalonia.AvaloniaProperty.RegisterDirect<FilterActionButtons, string>(nameof(ApplyCaption),
            o => o.ApplyCaption, (c, v) => c.ApplyCaption = v);

    private string? _applyCaption;

    public string? ApplyCaption
    {
        get => _applyCaption;
        set => SetAndRaise(ApplyCaptionProperty, ref _applyCaption, value);
    }

    public static readonly Avalonia.StyledProperty<System.Windows.Input.ICommand?> CancelCommandProperty =
        Avalonia.AvaloniaProperty.Register<FilterActionButtons, System.Windows.Input.ICommand?>(nameof(CancelCommand), null, false);

    public System.Windows.Input.ICommand? CancelCommand
    {
        get => GetValue(CancelCommandProperty);
        set => SetValue(CancelCommandProperty, value);
    }

    public static readonly Avalonia.DirectProperty<FilterActionButtons, string> CancelCaptionProperty
        = Avalonia.AvaloniaProperty.RegisterDirect<FilterActionButtons, string>(nameof(CancelCaption),
            o => o.CancelCaption, (c, v) => c.CancelCaption = v);

    private string? _cancelCaption;

    public string? CancelCaption
    {
        get => _cancelCaption;
        set => SetAndRaise(CancelCaptionProperty, ref _cancelCaption, value);
    }
}
