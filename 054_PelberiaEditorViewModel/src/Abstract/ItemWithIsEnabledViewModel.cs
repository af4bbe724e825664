/*
 * Wraps a value of any type with a name and an enabled flag, raising ReactiveUI change
 * notifications on each, and converts implicitly back to the wrapped value.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Controls.Interfaces;

namespace Pelberia.Editor.ViewModel.Abstract;

public partial class ItemWithIsEnabledViewModel<T> : ReactiveObject, IWithIsEnabled
{
    public ItemWithIsEnabledViewModel()
    {
    }

    public ItemWithIsEnabledViewModel(T itemValue, string name, bool isEnabled = true)
    {
        ItemValue = itemValue;
        Name = name;
        IsEnabled = isEnabled;
    }

    [Reactive]
    public partial bool IsEnabled { get; set; }

    [Reactive]
    public partial T ItemValue { get; set; }

    [Reactive]
    public partial string Name { get; set; }

    public static implicit operator T(ItemWithIsEnabledViewModel<T>? x)
    {
        // A null wrapper yields default(T), such as 0 for int or null for reference types, instead
        // of throwing.
        return x != null ? x.ItemValue : default!;
    }
}
