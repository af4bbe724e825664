using ReactiveUI;
using SkiaSharp;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// The colour of a paint; null until one is picked.
/// </summary>
public class PaintViewModel : ReactiveObject
{
    private SKColor? _color;

    public SKColor? Color
    {
        get => _color;
        set => this.RaiseAndSetIfChanged(ref _color, value);
    }
}
