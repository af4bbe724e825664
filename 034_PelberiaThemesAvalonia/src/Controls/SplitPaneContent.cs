using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using ReactiveUI;
using Pelberia.Client.Helper;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
///     Represents the content of a <see cref="SplitPane"/>. 
/// </summary>
public class SplitPaneContent : ContentControl
{
    public static readonly StyledProperty<bool> IsEmptyProperty =
        AvaloniaProperty.Register<SplitPaneContent, bool>(
            nameof(IsEmpty),
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Defaults to a length of 1 with the flag set, the same default as InternalLength, so both
    /// start equal.
    /// </summary>
    public static readonly StyledProperty<CommonGridLength> LengthProperty =
        AvaloniaProperty.Register<SplitPaneContent, CommonGridLength>(
            nameof(Length),
            new CommonGridLength(1, true),
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Internal working copy that the splitter changes during a drag. The public Length is kept
    /// apart so a drag commits only when it completes.
    /// </summary>
    internal static readonly StyledProperty<CommonGridLength> InternalLengthProperty =
        AvaloniaProperty.Register<SplitPaneContent, CommonGridLength>(
            nameof(InternalLength),
            new CommonGridLength(1, true),
            defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    ///     Gets or sets the value of the collapsed length.
    /// </summary>
    public GridLength CollapsedLength { get; set; }

    /// <summary>
    ///     Gets or sets whether the content is empty.
    /// </summary>
    public bool IsEmpty
    {
        get => GetValue(IsEmptyProperty);
        set => SetValue(IsEmptyProperty, value);
    }

    /// <summary>
    ///     Gets or sets the length.
    /// </summary>
    public CommonGridLength Length
    {
        get => GetValue(LengthProperty);
        set => SetValue(LengthProperty, value);
    }

    /// <summary>
    ///     Gets or sets the length used during resizing.
    /// </summary>
    internal CommonGridLength InternalLength
    {
        get => GetValue(InternalLengthProperty);
        set => SetValue(InternalLengthProperty, value);
    }
}
