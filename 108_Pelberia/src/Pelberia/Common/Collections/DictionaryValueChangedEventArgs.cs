/*
 * Carries a dictionary entry's key with its old and new value as event data, and only this
 * assembly can create it.
 */
using System;

namespace Pelberia.Common.Collections
{
	public sealed class DictionaryValueChangedEventArgs<TKey, TValue> : EventArgs
	{
		internal DictionaryValueChangedEventArgs(TKey key, TValue oldValue, TValue newValue)
		{
			Key = key;
			OldValue = oldValue;
			NewValue = newValue;
		}

		public TKey Key { get; }

		public TValue OldValue { get; }

		public TValue NewValue { get; }
	}
}
