/*
 * An Avalonia user control that exposes a reactive command taking a StickerTypes value and a
 * nullable selected sticker, both as styled properties that bindings or styles can set; nothing in
 * this code-behind invokes the command or changes the selection.
 */
using System.Reactive;
using Avalonia;
using Avalonia.Controls;
using ReactiveUI;
using Pelberia.Client.Skia.Shapes.Abstraction;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;

/// <summary>
/// Interaction logic for StickersPicker.xaml
/// </summary>
public partial class StickersPicker : UserControl
{
    /// <summary>
    /// Until something assigns it, the command's default value is null.
    /// </summary>
    public static readonly StyledProperty<ReactiveCommand<StickerTypes, Unit>> StickerSelectedCommandProperty =
        AvaloniaProperty.Register<StickersPicker, ReactiveCommand<StickerTypes, Unit>>(nameof(StickerSelectedCommand));

    public ReactiveCommand<StickerTypes, Unit> StickerSelectedCommand
    {
        get=>GetValue(StickerSelectedCommandProperty);
        set => SetValue(StickerSelectedCommandProperty, value);
    }

    /// <summary>
    /// Because the property is nullable, null can mean no sticker is chosen, and null is its
    /// default.
    /// </summary>
    public static readonly StyledProperty<StickerTypes?> SelectedStickerProperty =
        AvaloniaProperty.Register<StickersPicker, StickerTypes?>(nameof(SelectedSticker));

    public StickerTypes? SelectedSticker
    {
        get => GetValue(SelectedStickerProperty);
        set => SetValue(SelectedStickerProperty, value);
    }
}
