using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Extensions;

/// <summary>
/// A sequence of exactly one item, without allocating an array or list.
/// </summary>
public readonly struct SingleItemEnumerable<T> : IEnumerable<T>
{
    private readonly T _item;

    public SingleItemEnumerable(T item) => _item = item;

    public IEnumerator<T> GetEnumerator()
    {
        yield return _item;
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
