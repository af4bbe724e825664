/*
 * Groups the changes recorded for one entity, copied into a private list at construction, and
 * derives from them its add, update and delete status, its latest state and whether a retry is
 * due.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Data.OfflineSupport
{
	public class ChangeSet<T> : IEnumerable<Change<T>>
	{
		public static ChangeSet<T> Empty { get; } = new ChangeSet<T>("Empty changeset", Enumerable.Empty<Change<T>>());

		private readonly List<Change<T>> _changes = new List<Change<T>>();

		public ChangeSet(string changedEntityId, IEnumerable<Change<T>> changes)
		{
			ChangedEntityId = changedEntityId;
			_changes.AddRange(changes);
		}

		public bool HasChanges => _changes.Any();

		/// <summary>
		/// Example: with maxRetry 3, an interval of 10 s and a last change retried 2 times, a retry
		/// is allowed only once more than 20 s have passed since LastRetry; with 0 retries no wait
		/// applies. An empty set can always retry.
		/// </summary>
		public bool CanRetry(int maxRetry, TimeSpan incrementalGraceInterval)
		{
			var lastChange = GetLastChange(includeDelete: true);
			
			if (lastChange == null)
			{
				return true;
			}

			return lastChange.RetriedCount < maxRetry && lastChange.LastRetry + incrementalGraceInterval.Multiply(lastChange.RetriedCount) < DateTime.UtcNow;
		}
		
		public int RetriedCount => GetLastChange(true)?.RetriedCount ?? 0;

		public string ChangedEntityId { get; }

		public bool IsCreated => _changes.Any(_c => _c.Type == ChangeType.Add);

		/// <summary>
		/// True for an empty set, as All over no items is true.
		/// </summary>
		public bool HasUpdatesOnly => _changes.All(_c => _c.Type == ChangeType.Update);

		public bool IsDeleted => _changes.Any(_c => _c.Type == ChangeType.Delete);

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<Change<T>> GetEnumerator()
		{
			return _changes.GetEnumerator();
		}

		/// <summary>
		/// Chooses by type priority, not order: the last Delete if allowed, else the last Update,
		/// else the last Add, so an Add recorded after an Update is passed over.
		/// </summary>
		public Change<T> GetLastChange(bool includeDelete)
		{
			if (includeDelete)
			{
				var changeDelete = _changes.LastOrDefault(_c => _c.Type == ChangeType.Delete);

				if (changeDelete != null)
				{
					return changeDelete;
				}
			}

			var changeUpdate = _changes.LastOrDefault(_c => _c.Type == ChangeType.Update);

			if (changeUpdate != null)
			{
				return changeUpdate;
			}

			var changeAdd = _changes.LastOrDefault(_c => _c.Type == ChangeType.Add);

			if (changeAdd != null)
			{
				return changeAdd;
			}

			return null;
		}

		public T GetEntityLastState()
		{
			var change = GetLastChange(false);

			if (change == null)
			{
				return default;
			}

			return change.Entity;
		}
	}
}
