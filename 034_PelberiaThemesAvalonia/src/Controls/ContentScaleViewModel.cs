using System;
using System.Reactive;
using ReactiveUI;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// The content scale of a <see cref="CustomWindow"/>: the menu's Zoom In / Zoom Out step it within
/// its bounds; the window placement stores and restores it.
/// </summary>
public class ContentScaleViewModel : ReactiveObject
{
    public const double MinScale = 0.5d;
    public const double MaxScale = 2d;
    public const double Step = 0.1d;

    private double _scale = 1d;

    public ContentScaleViewModel()
    {
        ZoomInContentScaleCommand = ReactiveCommand.Create(() => { Scale += Step; },
            this.WhenAnyValue(x => x.Scale, s => s + Step <= MaxScale + 1e-9));
        ZoomOutContentScaleCommand = ReactiveCommand.Create(() => { Scale -= Step; },
            this.WhenAnyValue(x => x.Scale, s => s - Step >= MinScale - 1e-9));
    }

    public double Scale
    {
        get => _scale;
        set => this.RaiseAndSetIfChanged(ref _scale, Math.Round(Math.Clamp(value, MinScale, MaxScale), 2));
    }

    public ReactiveCommand<Unit, Unit> ZoomInContentScaleCommand { get; }

    public ReactiveCommand<Unit, Unit> ZoomOutContentScaleCommand { get; }
}
