/*
 * Wraps a Dictionary and announces each mutation made through Add, Remove, Clear or the indexer
 * setter, both as .NET events and as Rx subjects exposed as observables. Reads and enumeration go
 * straight to the inner dictionary and raise nothing. Every mutation follows one shape:
 * property-changing and count-changing notices, then collection-changing notices, then the write,
 * then the matching "changed" notices, so listeners see the old state before the write and the new
 * state after it. Add and Remove signal IsEmpty only when the count crosses zero. Overwriting an
 * existing key is reported only on the value-change streams, and GetOrAdd funnels new entries
 * through Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Subjects;
using ReactiveUI;

namespace Pelberia.Common.Collections;

public sealed class ReactiveDictionary<TKey, TValue> : IReactiveDictionary<TKey, TValue>
{
    readonly Dictionary<TKey, TValue> _dictionary;
    /// <summary>
    /// Used only by the indexer setter to decide whether a write to an existing key is a real
    /// change; falls back to EqualityComparer&lt;TValue&gt;.Default when no comparer is given.
    /// </summary>
    readonly IEqualityComparer<TValue> _valuesComparer;

    readonly Subject<bool> _emptyChanged = new Subject<bool>();
    readonly Subject<int> _countChanged = new Subject<int>();
    readonly Subject<int> _countChanging = new Subject<int>();
    /// <summary>
    /// Fires only at the very end of Clear, after every other Clear notification.
    /// </summary>
    readonly Subject<Unit> _shoudReset = new Subject<Unit>();
    readonly Subject<NotifyCollectionChangedEventArgs> _changing = new Subject<NotifyCollectionChangedEventArgs>();
    readonly Subject<NotifyCollectionChangedEventArgs> _changed = new Subject<NotifyCollectionChangedEventArgs>();
    readonly Subject<KeyValuePair<TKey, TValue>> _beforeItemsAdded = new Subject<KeyValuePair<TKey, TValue>>();
    readonly Subject<KeyValuePair<TKey, TValue>> _beforeItemsRemoved = new Subject<KeyValuePair<TKey, TValue>>();
    readonly Subject<KeyValuePair<TKey, TValue>> _itemsAdded = new Subject<KeyValuePair<TKey, TValue>>();
    readonly Subject<KeyValuePair<TKey, TValue>> _itemsRemoved = new Subject<KeyValuePair<TKey, TValue>>();
    /// <summary>
    /// Carry key, old value and new value, and are raised only by the indexer setter when it
    /// replaces a differing value of an existing key.
    /// </summary>
    readonly Subject<DictionaryValueChangedEventArgs<TKey, TValue>> _valueChanging = new Subject<DictionaryValueChangedEventArgs<TKey, TValue>>();
    readonly Subject<DictionaryValueChangedEventArgs<TKey, TValue>> _valueChanged = new Subject<DictionaryValueChangedEventArgs<TKey, TValue>>();

    public ReactiveDictionary(IEqualityComparer<TKey> keysComparer = null, IEqualityComparer<TValue> valuesComparer = null)
    {
        // A null keysComparer makes Dictionary use the default comparer for TKey.
        _dictionary = new Dictionary<TKey, TValue>(keysComparer);
        _valuesComparer = valuesComparer ?? GetDefaultEqualityComparer<TValue>();
    }
    
    public ReactiveDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> keysComparer = null, IEqualityComparer<TValue> valuesComparer = null)
    {
        // Copies the source entries, so later changes to the source are not seen; no notifications
        // are raised for the copied entries.
        _dictionary = new Dictionary<TKey, TValue>(dictionary, keysComparer);
        _valuesComparer = valuesComparer ?? GetDefaultEqualityComparer<TValue>();
    }
    
    public ReactiveDictionary(int capacity, IEqualityComparer<TKey> keysComparer = null, IEqualityComparer<TValue> valuesComparer = null)
    {
        _dictionary = new Dictionary<TKey, TValue>(capacity, keysComparer);
        _valuesComparer = valuesComparer ?? GetDefaultEqualityComparer<TValue>();
    }
    
    public ReactiveDictionary(IEnumerable<TKey> keys, Func<TKey, TValue> valueCallback, IEqualityComparer<TKey> keysComparer = null, IEqualityComparer<TValue> valuesComparer = null)
        : this(keysComparer, valuesComparer)
    {
        foreach (TKey key in keys)
        {
            // Inserts into the inner dictionary directly, so no events or observables fire;
            // valueCallback runs once per key, and a repeated key throws as Dictionary.Add does.
            _dictionary.Add(key, valueCallback.Invoke(key));
        }
    }

    public bool IsEmpty => _dictionary.Count == 0;

    bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

    /// <summary>
    /// Routes through the public Add, so a pair added through ICollection raises the full set of
    /// add notifications.
    /// </summary>
    void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

    public void Clear()
    {
        // Clearing an empty dictionary raises nothing at all.
        if (_dictionary.Count == 0) return;

        // Reset args carry no items, so listeners must re-read the dictionary rather than expect a
        // list of removed pairs.
        var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        RaisePropertyChanging(nameof(IsEmpty));
        RaisePropertyChanging(nameof(Count));

        // Announces the count the dictionary is about to have, which here is always 0.
        _countChanging.OnNext(0);
        
        // Here the CollectionChanging event fires before the Changing subject, the reverse of the
        // order used in Add and Remove.
        RaiseCollectionChangeEvent(CollectionChanging, e);
        _changing.OnNext(e);

        _dictionary.Clear();

        RaiseCollectionChangeEvent(CollectionChanged, e);
        _changed.OnNext(e);

        RaisePropertyChanged(nameof(Count));
        _countChanged.OnNext(0);

        RaisePropertyChanged(nameof(IsEmpty));
        // Always sent, because the early return guarantees the dictionary went from non-empty to
        // empty.
        _emptyChanged.OnNext(true);

        _shoudReset.OnNext(Unit.Default);
    }

    /// <summary>
    /// True only when the key exists and its stored value matches the pair's value under
    /// object.Equals.
    /// </summary>
    bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) => TryGetValue(item.Key, out var value) && Equals(value, item.Value);

    void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).CopyTo(array, arrayIndex);

    /// <summary>
    /// Removes only when the key maps to an equal value, then goes through Remove(TKey) so the
    /// usual removal notifications fire; a pair whose key matches but whose value differs returns
    /// false and leaves the entry in place.
    /// </summary>
    bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)this).Contains(item) && Remove(item.Key);

    public TValue this[TKey key]
    {
        get
        {
            // A missing key throws KeyNotFoundException, as Dictionary does.
            return _dictionary[key];
        }
        set
        {
            // A missing key becomes a full Add, with count, empty and collection notifications.
            if (!_dictionary.TryGetValue(key, out var oldValue))
            {
                Add(key, value);
                return;
            }

            // A value the comparer considers equal is a no-op with no notification; for example,
            // with the default comparer, setting 5 over 5 raises nothing.
            if (_valuesComparer.Equals(oldValue, value))
                return;
            
            // Replacing a value reports only through ValueChanging and ValueChanged; Count,
            // IsEmpty and the collection notices stay silent because the count is unchanged.
            _valueChanging.OnNext(new DictionaryValueChangedEventArgs<TKey, TValue>(key, oldValue, value));

            _dictionary[key] = value;

            _valueChanged.OnNext(new DictionaryValueChangedEventArgs<TKey, TValue>(key, oldValue, value));
        }
    }

    ICollection<TKey> IDictionary<TKey, TValue>.Keys => _dictionary.Keys;

    public ICollection<TValue> Values => _dictionary.Values;

    public void Add(TKey key, TValue value)
    {
        var item = new KeyValuePair<TKey, TValue>(key, value);

        // The args hold a one-element array containing the pair being added.
        var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new []{ item });

        // Only the 0 to 1 transition changes IsEmpty, so the changing notice is limited to it.
        if (_dictionary.Count == 0)
        {
            RaisePropertyChanging(nameof(IsEmpty));
        }

        RaisePropertyChanging(nameof(Count));
        // Sends the count expected after the add; with 3 entries this sends 4.
        _countChanging.OnNext(_dictionary.Count + 1);

        // Before the write, the Changing subject, then BeforeItemsAdded, then the
        // CollectionChanging event fire; all of them see the dictionary without the new key.
        _changing.OnNext(e);
        _beforeItemsAdded.OnNext(item);
        RaiseCollectionChangeEvent(CollectionChanging, e);

        // A key that is already present makes the inner Add throw ArgumentException.
        _dictionary.Add(key, value);

        // After the write: the CollectionChanged event, then ItemsAdded, then Changed.
        RaiseCollectionChangeEvent(CollectionChanged, e);
        _itemsAdded.OnNext(item);
        _changed.OnNext(e);

        RaisePropertyChanged(nameof(Count));
        _countChanged.OnNext(_dictionary.Count);

        // A count of 1 after an add means the dictionary was empty before, so IsEmptyChanged sends
        // false only on that transition.
        if (Count == 1)
        {
            RaisePropertyChanged(nameof(IsEmpty));
            _emptyChanged.OnNext(false);
        }
    }

    public bool ContainsKey(TKey key) => _dictionary.ContainsKey(key);

    public bool TryGetValue(TKey key, out TValue value) => _dictionary.TryGetValue(key, out value);

    public bool Remove(TKey key)
    {
        // A missing key returns false before any notification is raised.
        if (!_dictionary.TryGetValue(key, out var value))
            return false;

        // The stored value is read first so that every removal notification carries the full pair
        // being removed.
        var item = new KeyValuePair<TKey, TValue>(key, value);

        var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new [] { item });

        // Removing the last entry is the only removal that flips IsEmpty.
        if (_dictionary.Count == 1)
        {
            RaisePropertyChanging(nameof(IsEmpty));
        }

        RaisePropertyChanging(nameof(Count));

        // Sends the count after removal; with 3 entries this sends 2.
        _countChanging.OnNext(_dictionary.Count - 1);

        _changing.OnNext(e);
        _beforeItemsRemoved.OnNext(item);
        RaiseCollectionChangeEvent(CollectionChanging, e);

        _dictionary.Remove(key);

        RaiseCollectionChangeEvent(CollectionChanged, e);
        _itemsRemoved.OnNext(item);
        _changed.OnNext(e);

        RaisePropertyChanged(nameof(Count));
        _countChanged.OnNext(_dictionary.Count);

        // Checked after the removal, so IsEmptyChanged sends true only when the last entry went.
        if (Count == 0)
        {
            RaisePropertyChanged(nameof(IsEmpty));
            _emptyChanged.OnNext(true);
        }

        return true;
    }

    IEnumerator IEnumerable.GetEnumerator() => _dictionary.GetEnumerator();

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _dictionary.GetEnumerator();

    /// <summary>
    /// For each Add, Remove and Clear, these events receive the same args object as the Changing
    /// and Changed subjects.
    /// </summary>
    public event NotifyCollectionChangedEventHandler CollectionChanging;
    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public event PropertyChangingEventHandler PropertyChanging;
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The subjects are exposed directly, so subscribers run synchronously inside the mutating
    /// call, on its thread.
    /// </summary>
    public IObservable<KeyValuePair<TKey, TValue>> BeforeItemsAdded => _beforeItemsAdded;
    public IObservable<KeyValuePair<TKey, TValue>> BeforeItemsRemoved => _beforeItemsRemoved;
    public IObservable<NotifyCollectionChangedEventArgs> Changing => _changing;
    public IObservable<NotifyCollectionChangedEventArgs> Changed => _changed;
    public IObservable<int> CountChanged => _countChanged;
    public IObservable<int> CountChanging => _countChanging;
    public IObservable<bool> IsEmptyChanged => _emptyChanged;
    public IObservable<KeyValuePair<TKey, TValue>> ItemsAdded => _itemsAdded;
    public IObservable<KeyValuePair<TKey, TValue>> ItemsRemoved => _itemsRemoved;
    
    public IObservable<Unit> ShouldReset => _shoudReset;

    /// <summary>
    /// The move streams and change suppression are not supported; reading or calling these explicit
    /// members throws NotSupportedException.
    /// </summary>
    IObservable<IMoveInfo<KeyValuePair<TKey, TValue>>> IReactiveNotifyCollectionChanged<KeyValuePair<TKey,TValue>>.BeforeItemsMoved => throw new NotSupportedException();

    IObservable<IMoveInfo<KeyValuePair<TKey, TValue>>> IReactiveNotifyCollectionChanged<KeyValuePair<TKey,TValue>>.ItemsMoved => throw new NotSupportedException();

    IDisposable IReactiveNotifyCollectionChanged<KeyValuePair<TKey,TValue>>.SuppressChangeNotifications() => throw new NotSupportedException();

    public IObservable<DictionaryValueChangedEventArgs<TKey, TValue>> ValueChanging => _valueChanging;
    public IObservable<DictionaryValueChangedEventArgs<TKey, TValue>> ValueChanged => _valueChanged;

    /// <summary>
    /// A missing key yields default(TValue), because TryGetValue leaves the out value at its
    /// default.
    /// </summary>
    public TValue GetValueOrDefault(TKey key)
    {
        _dictionary.TryGetValue(key, out var value);
        return value;
    }

    /// <summary>
    /// Public, so callers can raise PropertyChanged on this dictionary themselves; null args throw.
    /// </summary>
    public void RaisePropertyChanged(PropertyChangedEventArgs args)
    {
        if (args == null) throw new ArgumentNullException(nameof(args));

        PropertyChanged?.Invoke(this, args);
    }

    public void RaisePropertyChanging(PropertyChangingEventArgs args)
    {
        if (args == null) throw new ArgumentNullException(nameof(args));

        PropertyChanging?.Invoke(this, args);
    }

    public int Count => _dictionary.Count;

    TValue IReadOnlyDictionary<TKey, TValue>.this[TKey key] => _dictionary[key];

    IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys => _dictionary.Keys;

    IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values => _dictionary.Values;

    /// <summary>
    /// The null-conditional reads the handler once, so a handler removed between the check and the
    /// call cannot cause a null dereference.
    /// </summary>
    void RaiseCollectionChangeEvent(NotifyCollectionChangedEventHandler handler, NotifyCollectionChangedEventArgs args)
    {
        handler?.Invoke(this, args);
    }

    void RaisePropertyChanging(string propertyName)
    {
        RaisePropertyChanging(new PropertyChangingEventArgs(propertyName));
    }
    
    void RaisePropertyChanged(string propertyName)
    {
        RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    public TValue GetOrAdd(TKey key, TValue value)
    {
        // The caller evaluates the value before this call even when the key already exists; the
        // lambda defers only the Add.
        return GetOrAdd(key, () => value);
    }
    
    /// <summary>
    /// Adds through Add, so a value created here raises the same notifications as Add.
    /// </summary>
    public TValue GetOrAdd(TKey key, Func<TValue> valueCallback)
    {
        // Checked before the lookup, so a null callback throws even when the key exists.
        if (valueCallback == null) throw new ArgumentNullException(nameof(valueCallback));
        
        if (_dictionary.TryGetValue(key, out var value))
            return value;

        // Runs only when the key is absent; if it throws, nothing is added and no notification
        // fires.
        var newValue = valueCallback();
        Add(key, newValue);

        return newValue;
    }
    
    static IEqualityComparer<T> GetDefaultEqualityComparer<T>() => EqualityComparer<T>.Default;
}
