/*
 * Async and expression-based helpers over IChangesStore and IPermanentStore. Single-item overloads
 * wrap the item in a one-element array, and synchronous register and refresh calls are moved onto
 * the thread pool with Task.Run. Update, Remove and DropChanges first query for matches and then
 * act only on what matched, doing nothing when nothing matches.
 */
using Pelberia.Data.Local.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Data.OfflineSupport {
	public static class Extensions {

		public static Task RegisterAddAsync<T>(this IChangesStore<T> store, T entity)
			=> RegisterAddAsync(store, new[] { entity });

		public static Task RegisterAddAsync<T>(this IChangesStore<T> store, IEnumerable<T> entities)
			=> Task.Run(() => store.RegisterAdd(entities));

		public static Task RegisterUpdateAsync<T>(this IChangesStore<T> store, T entity)
			=> RegisterUpdateAsync(store, new[] { entity });

		public static Task RegisterUpdateAsync<T>(this IChangesStore<T> store, IEnumerable<T> entities)
			=> Task.Run(() => store.RegisterUpdate(entities));

		public static Task RegisterDeleteAsync<T>(this IChangesStore<T> store, string entityId)
			=> RegisterDeleteAsync(store, new[] { entityId });

		public static Task RegisterDeleteAsync<T>(this IChangesStore<T> store, IEnumerable<string> entityIds)
			=> Task.Run(() => store.RegisterDelete(entityIds));

		public static Task RefreshAsync<T>(this IPermanentStore<T> store, T item) {
			// A null item gives a completed task without touching the store; the enumerable
			// overload has no such check.
			if (item == null) {
				return Task.CompletedTask;
			}

			return Task.Run(() => store.Refresh(item));
		}

		public static Task RefreshAsync<T>(this IPermanentStore<T> store, IEnumerable<T> items) {
			return Task.Run(() => store.Refresh(items));
		}

		public static Task RefreshAsyncIf<T>(this IPermanentStore<T> store, bool condition, IEnumerable<T> items)
			=> condition ? RefreshAsync(store, items) : Task.CompletedTask;

		/// <summary>
		/// Writes the given (already stored) documents back.
		/// </summary>
		public static Task Update<T>(this IPermanentStore<T> store, IEnumerable<T> entities, CancellationToken cancellation = default)
			=> store.Refresh(entities, cancellation);

		/// <summary>
		/// Sets the members that transform assigns (a `x => new T { A = ..., B = ... }` expression) on
		/// every stored document matching predicate; other members keep their stored values.
		/// </summary>
		public static async Task Update<T>(this IPermanentStore<T> store, Expression<Func<T, T>> transform, Expression<Func<T, bool>> predicate) {
			// The query runs before the transform is inspected, so an empty match returns before a
			// body that is not a member-init expression can throw.
			var documents = (await store.Query(predicate)).ToArray();
			if (documents.Length == 0) return;

			// The cast throws InvalidCastException unless transform is a member-init expression.
			// Nested list and member bindings are skipped by OfType. Each assignment is compiled
			// into a lambda that reuses the transform's parameter, so it is evaluated against the
			// current document; for example, x => new T { Score = x.Score + 1 } turns Score 4 into
			// 5.
			var assignments = ((MemberInitExpression)transform.Body).Bindings
				.OfType<MemberAssignment>()
				.Select(b => (b.Member, Value: Expression.Lambda<Func<T, object>>(Expression.Convert(b.Expression, typeof(object)), transform.Parameters).Compile()))
				.ToArray();

			foreach (var document in documents) {
				// Assignments are applied in order on the same object, so a later one reads values
				// already changed by an earlier one.
				foreach (var (member, value) in assignments) {
					if (member is PropertyInfo property) property.SetValue(document, value(document));
					else ((FieldInfo)member).SetValue(document, value(document));
				}
			}

			// Refresh writes the changed documents back in one call.
			await store.Refresh(documents);
		}

		/// <summary>
		/// Removes every stored document matching predicate (documents are keyed by their Id).
		/// </summary>
		public static async Task Remove<T>(this IPermanentStore<T> store, Expression<Func<T, bool>> predicate, CancellationToken cancellation = default) {
			// The Id property is looked up before querying, so a type without it throws even when
			// nothing would match.
			var idProperty = typeof(T).GetProperty("Id") ?? throw new NotSupportedException($"{typeof(T)} has no Id");
			var ids = (await store.Query(predicate, cancellation)).Select(d => idProperty.GetValue(d)).ToArray();
			// The boxed Id values are passed straight to Remove.
			if (ids.Length > 0) await store.Remove(ids, cancellation);
		}

		/// <summary>
		/// Drops the pending changes that match predicate.
		/// </summary>
		public static async Task DropChanges<T>(this IChangesStore<T> store, Func<Change<T>, bool> predicate) {
			// All pending changes are loaded, then filtered in memory.
			var changes = (await store.GetAll()).Where(predicate).ToArray();
			if (changes.Length > 0) await store.DropChanges(changes);
		}

		/// <summary>
		/// Empties the store.
		/// </summary>
		public static Task Recreate<T>(this IPermanentStore<T> store) => store.Remove(_ => true);

	}

}
