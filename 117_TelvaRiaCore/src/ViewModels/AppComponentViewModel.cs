/*
 * Holds two notifying flags, selected and available, that Reset clears together.
 */
using ReactiveUI;

namespace TelvaRia.Core.ViewModels;

public class AppComponentViewModel : ReactiveObject
{
    private bool _isSelected;
    private bool _isAvailable;

    public bool IsSelected
    {
        get => _isSelected;
        set => this.RaiseAndSetIfChanged(ref _isSelected, value);
    }

    public bool IsAvailable
    {
        get => _isAvailable;
        set => this.RaiseAndSetIfChanged(ref _isAvailable, value);
    }

    /// <summary>
    /// Clears both flags; each raises a change notification only if it was true.
    /// </summary>
    public void Reset()
    {
        IsSelected = false;
        IsAvailable = false;
    }
}
