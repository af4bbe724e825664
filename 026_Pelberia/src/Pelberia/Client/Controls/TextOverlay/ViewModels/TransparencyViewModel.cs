using ReactiveUI;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// A transparency in percent, 0 (opaque) to 100 (fully transparent), as the transparency picker
/// edits it.
/// </summary>
public class TransparencyViewModel : ReactiveObject
{
    private double _transparency;

    public double Transparency
    {
        get => _transparency;
        set => this.RaiseAndSetIfChanged(ref _transparency, value);
    }
}
