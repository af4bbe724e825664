/*
 * Tracks, per column id, which FilterOperatorOption joins that column's filters.
 * FilterOperatorOptions keeps a mutable concurrent map that defaults to Or and raises
 * FilterOperatorOptionChanged on each set. FixedFilterOperatorOptions returns one option for every
 * column and rejects any attempt to set a different one. FixedFilterOptionsProvider exposes such a
 * fixed instance as Current.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Pelberia.Controls
{
	public class FilterOperatorOptionChangedEventArgs : EventArgs
	{
		public string ColumnId { get; }
		public FilterOperatorOption OperatorOption { get; }

		public FilterOperatorOptionChangedEventArgs(string columnId, FilterOperatorOption operatorOption)
		{
			ColumnId = columnId;
			OperatorOption = operatorOption;
		}
	}

	public class FilterOperatorOptions : IFilterOperatorOptions
	{
		protected IDictionary<string, FilterOperatorOption> ColumnIdIsFilterOrDictionary => _columnIdIsFilterOrDictionary;

		/// <summary>
		/// Backed by a ConcurrentDictionary; the indexer write in SetFilterOperatorOption adds a
		/// new column or overwrites its earlier option.
		/// </summary>
		private readonly IDictionary<string, FilterOperatorOption> _columnIdIsFilterOrDictionary = new ConcurrentDictionary<string, FilterOperatorOption>();

		public event EventHandler<FilterOperatorOptionChangedEventArgs> FilterOperatorOptionChanged;

		public FilterOperatorOption GetFilterOperatorOption(string columnId)
		{
			// Empty ids are rejected as well, with the same ArgumentNullException as null.
			if (string.IsNullOrEmpty(columnId))
			{
				throw new ArgumentNullException(nameof(columnId));
			}

			// A column with no entry, or a stored value outside the enum's defined members such as
			// a cast integer, falls back to Or.
			if (_columnIdIsFilterOrDictionary.TryGetValue(columnId, out FilterOperatorOption value) && Enum.IsDefined(typeof(FilterOperatorOption), value))
			{
				return value;
			}

			return FilterOperatorOption.Or;
		}

		public void SetFilterOperatorOption(string columnId, FilterOperatorOption option)
		{
			if (string.IsNullOrEmpty(columnId))
			{
				throw new ArgumentNullException(nameof(columnId));
			}

			_columnIdIsFilterOrDictionary[columnId] = option;

			// The event fires after every set, even when the column already held the same option.
			OnFilterOperatorOptionChanged(new FilterOperatorOptionChangedEventArgs(columnId, option));
		}

		protected void OnFilterOperatorOptionChanged(FilterOperatorOptionChangedEventArgs e)
		{
			FilterOperatorOptionChanged?.Invoke(this, e);
		}
	}

	public class FixedFilterOptionsProvider : IFilterOptionsProvider
	{
		public IFilterOperatorOptions Current { get; }

		public FixedFilterOptionsProvider(FilterOperatorOption option)
		{
			Current = new FixedFilterOperatorOptions(option);
		}
	}

	public class FixedFilterOperatorOptions : IFilterOperatorOptions
	{
		private readonly FilterOperatorOption _option;

		public FixedFilterOperatorOptions(FilterOperatorOption option)
		{
			_option = option;
		}

		public FilterOperatorOption GetFilterOperatorOption(string columnId)
		{
			return _option;
		}

		public void SetFilterOperatorOption(string columnId, FilterOperatorOption option)
		{
			// Setting the same option is accepted as a no-op; any other value throws.
			if (option == _option)
			{
				return;
			}

			throw new InvalidOperationException($"Cannot change fixed filter operator option from {_option} to {option}");
		}

		public event EventHandler<FilterOperatorOptionChangedEventArgs> FilterOperatorOptionChanged;
	}
}
