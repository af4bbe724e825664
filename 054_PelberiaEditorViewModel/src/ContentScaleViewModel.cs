using System;
using System.Reactive;
using ReactiveUI;

namespace Pelberia.Editor.ViewModel;

/// <summary>
/// The zoom of a window's content: Scale is 1 at normal size; the zoom commands step it by a tenth
/// within 0.5 to 2.
/// </summary>
public class ContentScaleViewModel : ReactiveObject
{
    private const double Step = 0.1;
    private const double MinScale = 0.5;
    private const double MaxScale = 2.0;
    private double _scale = 1.0;

    public ContentScaleViewModel()
    {
        ZoomInContentScaleCommand = ReactiveCommand.Create(() => { Scale = Math.Min(MaxScale, Math.Round(Scale + Step, 2)); });
        ZoomOutContentScaleCommand = ReactiveCommand.Create(() => { Scale = Math.Max(MinScale, Math.Round(Scale - Step, 2)); });
    }

    public double Scale
    {
        get => _scale;
        set => this.RaiseAndSetIfChanged(ref _scale, value);
    }

    public ReactiveCommand<Unit, Unit> ZoomInContentScaleCommand { get; }

    public ReactiveCommand<Unit, Unit> ZoomOutContentScaleCommand { get; }
}
