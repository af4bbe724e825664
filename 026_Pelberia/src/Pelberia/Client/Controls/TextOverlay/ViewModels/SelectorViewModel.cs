using System.Reactive;
using ReactiveUI;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// One choice out of several: SelectCommand makes its parameter the selection.
/// </summary>
public class SelectorViewModel<T>
{
    public SelectorViewModel(T initialSelection)
    {
        Selection = new ValueViewModel<T>(initialSelection);
        SelectCommand = ReactiveCommand.Create<T>(value => Selection.Value = value);
    }

    public ValueViewModel<T> Selection { get; }

    public ReactiveCommand<T, Unit> SelectCommand { get; }
}
