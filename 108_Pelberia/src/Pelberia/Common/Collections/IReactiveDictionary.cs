using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ReactiveUI;

namespace Pelberia.Common.Collections;

/// <summary>
/// A dictionary that reports its changes: items added and removed, values replaced under a key,
/// count and emptiness.
/// </summary>
public interface IReactiveDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IReadOnlyDictionary<TKey, TValue>,
    IReactiveNotifyCollectionChanged<KeyValuePair<TKey, TValue>>, INotifyCollectionChanged, IReactiveObject
{
    new int Count { get; }

    new TValue this[TKey key] { get; set; }

    new bool ContainsKey(TKey key);

    new bool TryGetValue(TKey key, out TValue value);

    bool IsEmpty { get; }

    event NotifyCollectionChangedEventHandler CollectionChanging;

    IObservable<DictionaryValueChangedEventArgs<TKey, TValue>> ValueChanging { get; }

    IObservable<DictionaryValueChangedEventArgs<TKey, TValue>> ValueChanged { get; }

    TValue GetValueOrDefault(TKey key);

    TValue GetOrAdd(TKey key, TValue value);

    TValue GetOrAdd(TKey key, Func<TValue> valueCallback);
}
