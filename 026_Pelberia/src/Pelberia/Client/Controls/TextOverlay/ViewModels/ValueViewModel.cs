using ReactiveUI;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// A single value that raises a change when it is set.
/// </summary>
public class ValueViewModel<T>(T value) : ReactiveObject
{
    private T _value = value;

    public T Value
    {
        get => _value;
        set => this.RaiseAndSetIfChanged(ref _value, value);
    }
}
