/*
 * Thread-safe observable collection that also exposes itself through IContentCollection, adding no
 * behaviour of its own.
 */
using DynamicData.Binding;
using ReactiveUI;
using System.Reactive.Disposables;

namespace Pelberia.Client.Skia;

public class ObservableCollectionExtendedEx<T> : ThreadSafeObservableCollection<T>, IContentCollection<T>
{
    public ObservableCollectionExtendedEx()
    {
    }
}
