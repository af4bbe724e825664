/*
 * Base exception for game errors that adds a severity and a typed bag of extra data on top of the
 * framework Exception. Each constructor wraps the framework's own Data dictionary in a
 * GameExceptionData, so entries are stored in base.Data. Values passed as params are grouped by
 * runtime type under their Type key, while string keys hold named entries. Every key maps to a
 * List<object>, which the indexer and the GetValue and GetValues helpers unwrap. Message adds the
 * severity and a hint about where extra details are, and a nested debugger proxy shows the entries
 * in readable form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Pelberia.Baseball.Model.Games
{
    public abstract class GameExceptionBase : Exception
    {
        /// <summary>
        /// Kept protected so GameException can expose it with its concrete type instead of
        /// IDictionary.
        /// </summary>
        protected readonly GameExceptionData _data;

        protected GameExceptionBase(string message) : base(message)
        {
            // Wrapping base.Data instead of a new dictionary keeps entries visible through the
            // standard Exception.Data storage, and it lets Message check base.Data.Count.
            _data = new GameExceptionData(base.Data);
        }

        protected GameExceptionBase(string message, Exception innerException) : base(message, innerException)
        {
            _data = new GameExceptionData(base.Data);
        }

        protected GameExceptionBase(string message, params object[] data) : base(message)
        {
            // Example: data {3, 5, "x"} stores Int32 -> [3, 5] and String -> ["x"], and null items
            // are dropped.
            _data = new GameExceptionData(base.Data, data);
        }

        protected GameExceptionBase(string message, Exception innerException, params object[] data)
            : base(message, innerException)
        {
            _data = new GameExceptionData(base.Data, data);
        }

        public override IDictionary Data => _data;
        /// <summary>
        /// No constructor sets this, so it keeps the enum's default value until a caller assigns
        /// it.
        /// </summary>
        public virtual GameErrorSeverity Severity { get; set; }

        public override string Message
        {
            get
            {
                // Any entry in Data, whether from params or added later, selects the variant with
                // the data hint. Example: for a Severity shown as Error, base message "Bad
                // lineup", one data entry and no inner exception, the result is "Error: Bad lineup
                // See exception data for details."
                if (base.Data.Count > 0)
                {
                    if (InnerException != null)
                    {
                        return
                            $"{Severity}: {base.Message} See exception data and inner exception for details.";
                    }

                    return $"{Severity}: {base.Message} See exception data for details.";
                }

                if (InnerException != null)
                {
                    return $"{Severity}: {base.Message} See inner exception for details.";
                }

                return $"{Severity}: {base.Message}";
            }
        }

        /// <summary>
        /// Joins this exception's base message with the Message of each inner exception, from the
        /// outermost down, separated by single spaces. This level uses base.Message, so its
        /// severity prefix and hint are left out, while a nested GameExceptionBase adds its
        /// prefixed Message.
        /// </summary>
        public string ConcatExceptionMessages()
        {
            StringBuilder sb = new StringBuilder();
            for (Exception exception = InnerException; exception != null; exception = exception.InnerException)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }

                sb.Append(exception.Message);
            }

            // The separating space is added only when inner messages exist, so an exception with
            // no inner chain returns only its base message.
            if (sb.Length > 0)
            {
                sb.Insert(0, ' ');
            }

            sb.Insert(0, base.Message);
            return sb.ToString();
        }

        /// <summary>
        /// IDictionary adapter over the exception's Data dictionary. Keys are limited to string or
        /// Type, and each stored value is a List&lt;object&gt;. Explicit interface members pass
        /// straight through to the wrapped dictionary, so enumeration and Values yield those lists,
        /// not single values.
        /// </summary>
        [DebuggerTypeProxy(typeof(GameExceptionDataDebugView))]
        public sealed class GameExceptionData : IDictionary
        {
            private readonly IDictionary _data;

            /// <summary>
            /// Holds the exact params array given at construction, including nulls that AddRange
            /// skips. It is empty for the constructors that take no data.
            /// </summary>
            public object[] OriginalValues { get; private set; }

            internal GameExceptionData(IDictionary data, params object[] values)
            {
                _data = data;
                OriginalValues = values;
                AddRange(values);
            }

            bool IDictionary.IsFixedSize => _data.IsFixedSize;
            bool IDictionary.IsReadOnly => _data.IsReadOnly;
            bool ICollection.IsSynchronized => _data.IsSynchronized;
            object ICollection.SyncRoot => _data.SyncRoot;

            /// <summary>
            /// An absent key returns null. A string key returns the stored list itself, while a
            /// Type key unwraps it: no values give null, one gives that value, and several give the
            /// list. Writing always throws NotSupportedException, so entries go in through Add or
            /// AddRange.
            /// </summary>
            object IDictionary.this[object key]
            {
                get
                {
                    if (!_data.Contains(key))
                    {
                        return null;
                    }

                    if (key is string s)
                    {
                        return _data[s];
                    }

                    if (key is Type type)
                    {
                        var values = (List<object>) _data[type];
                        switch (values.Count)
                        {
                            case 0:
                                return null;
                            case 1:
                                return values[0];
                            default:
                                return values;
                        }
                    }

                    throw new ArgumentException(
                        $"Key must be of type '{typeof(string)}' or '{typeof(Type)}'.", nameof(key));
                }

                set => throw new NotSupportedException();
            }

            ICollection IDictionary.Values => _data.Values;
            public ICollection Keys => _data.Keys;

            IDictionaryEnumerator IDictionary.GetEnumerator() => _data.GetEnumerator();

            /// <summary>
            /// Goes through AddInternal, so a repeated key appends to its list instead of failing.
            /// A null value is stored as a one-item list holding null.
            /// </summary>
            void IDictionary.Add(object key, object value)
            {
                ModelContract.RequiresArgumentNotNull(key != null, nameof(key));
                if (key is string || key is Type)
                {
                    AddInternal(key, value);
                    return;
                }

                throw new ArgumentException(
                    $"Key must be of type '{typeof(string)}' or '{typeof(Type)}'.", nameof(key));
            }

            /// <summary>
            /// Clears the wrapped dictionary, which is the exception's own Data, but leaves
            /// OriginalValues unchanged.
            /// </summary>
            public void Clear() => _data.Clear();
            bool IDictionary.Contains(object key) => _data.Contains(key);
            void IDictionary.Remove(object key) => _data.Remove(key);
            int ICollection.Count => _data.Count;
            void ICollection.CopyTo(Array array, int index) => _data.CopyTo(array, index);
            IEnumerator IEnumerable.GetEnumerator() => _data.GetEnumerator();

            /// <summary>
            /// Groups non-null values by runtime type and appends each group under its Type key, so
            /// later calls add to existing lists. Example: AddRange(1, "a", 2, null) appends [1, 2]
            /// under Int32 and ["a"] under String.
            /// </summary>
            public void AddRange(params object[] values)
            {
                if (values == null)
                {
                    return;
                }

                foreach (IGrouping<Type, object> group in values.Where(v => v != null).GroupBy(v => v.GetType()))
                {
                    AddInternal(group.Key, group.ToArray());
                }
            }

            public void Add(string key, object value)
            {
                // An empty name is rejected as well as a null one, and both throw
                // ArgumentNullException.
                if (string.IsNullOrEmpty(key))
                {
                    throw new ArgumentNullException(nameof(key));
                }

                AddInternal(key, value);
            }

            /// <summary>
            /// A duplicate key appends instead of replacing, so repeated adds with one key build up
            /// a single list.
            /// </summary>
            private void AddInternal(object key, params object[] values)
            {
                if (_data.Contains(key))
                {
                    ((List<object>) _data[key]).AddRange(values);
                }
                else
                {
                    _data.Add(key, new List<object>(values));
                }
            }

            public bool Contains(Type key)
            {
                return _data.Contains(key);
            }

            public bool Contains(string key)
            {
                return _data.Contains(key);
            }

            /// <summary>
            /// Looks up by the static type argument, not by runtime type. Because AddRange keys by
            /// GetType, a value stored as Int32 is not found by GetValue&lt;object&gt;().
            /// </summary>
            public TValue GetValue<TValue>()
            {
                return GetValue<TValue>(typeof(TValue));
            }

            public TValue GetValue<TValue>(Type key)
            {
                return GetValueInternal<TValue>(key);
            }

            public TValue GetValue<TValue>(string key)
            {
                return GetValueInternal<TValue>(key);
            }

            /// <summary>
            /// Returns default for an absent key. Otherwise Single() throws
            /// InvalidOperationException when the list holds zero or several items, and Cast throws
            /// InvalidCastException when an item is not a TValue (for example, a boxed Int32 read
            /// as Int64).
            /// </summary>
            private TValue GetValueInternal<TValue>(object key)
            {
                if (!_data.Contains(key))
                {
                    return default(TValue);
                }

                return ((IEnumerable) _data[key]).Cast<TValue>().Single();
            }

            public IEnumerable<TValue> GetValues<TValue>(string key)
            {
                return GetValuesInternal<TValue>(key);
            }

            public IEnumerable<TValue> GetValues<TValue>(Type key)
            {
                return GetValuesInternal<TValue>(key);
            }

            /// <summary>
            /// Returns an empty sequence for a missing key. The cast is deferred, so a wrong TValue
            /// throws only when the result is enumerated.
            /// </summary>
            private IEnumerable<TValue> GetValuesInternal<TValue>(object key)
            {
                if (!_data.Contains(key))
                {
                    return Enumerable.Empty<TValue>();
                }

                return ((IEnumerable) _data[key]).Cast<TValue>();
            }

            /// <summary>
            /// Debugger proxy that shows each entry as a labelled key/value row instead of raw
            /// lists.
            /// </summary>
            private sealed class GameExceptionDataDebugView
            {
                private readonly GameExceptionData _data;

                public GameExceptionDataDebugView(GameExceptionData data)
                {
                    _data = data;
                }

                [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
                public Array Data
                {
                    get
                    {
                        var items = new List<GameExceptionDataPair>();
                        // Type keys are labelled with the type's short name, and a row whose count
                        // is not exactly one gets an added "s" and a list. For example, two Int32
                        // values show as Int32s: {2: 3, 5}. A key of any other type makes the view
                        // throw.
                        foreach (object key in _data.Keys)
                        {
                            if (key is string stringKey)
                            {
                                // A single value is shown as is, and several values are shown as a list.
                                var stringValues = _data.GetValues<object>(stringKey).ToList();
                                items.Add(new GameExceptionDataPair(stringKey,
                                    stringValues.Count == 1 ? stringValues[0] : new GameExceptionDataDebugList(stringValues)));
                                continue;
                            }

                            if (key is Type typeKey)
                            {
                                var values = _data.GetValues<object>(typeKey).ToList();
                                items.Add(new GameExceptionDataPair(typeKey, values));
                                continue;
                            }

                            throw new NotSupportedException<Type>(key.GetType());
                        }

                        return items.ToArray();
                    }
                }

                private sealed class GameExceptionDataDebugList
                {
                    internal GameExceptionDataDebugList(ICollection<object> values)
                    {
                        Values = values;
                    }

                    [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
                    public ICollection<object> Values { get; }

                    /// <summary>
                    /// Example: values 1, 2, 3 render as {3: 1, 2, 3}, and an empty list renders as
                    /// {0: }.
                    /// </summary>
                    public override string ToString()
                    {
                        return "{" + Values.Count + ": " + string.Join(", ", Values) + "}";
                    }
                }

                private sealed class GameExceptionDataPair
                {
                    private readonly string _key;
                    private readonly object _value;

                    internal GameExceptionDataPair(Type key, ICollection<object> values)
                    {
                        _key = key.Name;
                        if (values.Count == 1)
                        {
                            _value = values.First();
                        }
                        else
                        {
                            _key += "s";
                            _value = new GameExceptionDataDebugList(values);
                        }
                    }

                    internal GameExceptionDataPair(string key, object value)
                    {
                        _key = key;
                        _value = value;
                    }

                    public override string ToString()
                    {
                        return $"{_key}: {_value}";
                    }
                }
            }
        }
    }
}
