using ReactiveUI;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// One colour the picker edits (outline, fill or text): whether it can be edited, its paint and its
/// transparency.
/// </summary>
public class PaintSettingsViewModel : ReactiveObject
{
    private bool _isEnabled = true;

    public bool IsEnabled
    {
        get => _isEnabled;
        set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
    }

    public PaintViewModel Paint { get; } = new();

    public TransparencyViewModel Transparency { get; } = new();
}
