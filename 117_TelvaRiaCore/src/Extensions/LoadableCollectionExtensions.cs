using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Pelberia.Common.Collections;
using TelvaRia.Model;

namespace TelvaRia.Core.Extensions
{
    public static class LoadableCollectionExtensions
    {
        public static ILoadableCollectionEx<TEntity> WithSetAfterLoad<TEntity>(this LoadableCollectionEx<TEntity> collection)
        {
            collection.PreserveSelectionType = PreserveSelectionType.SetAfterLoad;
            return collection;
        }

        public static void PromptCollection<T>(this ILoadableCollectionEx<T> collection, T itemToSelect)
            where T : Entity
        {
            // Selects itemToSelect only when nothing meaningful is selected: no selection or one
            // with an empty id.
            if ((collection.Selected?.Id.IsEmpty ?? true)
                || (collection.Selected == null))
            {
                // Compares by ==, so the match depends on Entity's equality; with no match the
                // selection becomes null.
                collection.Selected = collection.FirstOrDefault(item => item == itemToSelect);
            }
        }

        public static async Task WaitOnLoadAsync<TEntity>(this ILoadableCollection<TEntity> collection, bool checkCollectionFirst = true)
        {
            // A non-empty collection is taken as already loaded; pass false to always wait for the
            // next Loaded signal.
            if (checkCollectionFirst && collection.Any())
            {
                return;
            }

            // Completes on the next Loaded signal only, so calling after the load already fired
            // waits for a later one.
            await collection.Loaded.FirstAsync();
        }

        public static IObservable<(Exception exception, string typeName)> ExceptionsWithTypeName<T>(this ILoadableCollection<T> collection)
        {
            return collection.ThrownExceptions.Select(ex => (ex, typeof(T).Name));
        }

        /// <summary>
        /// Waits for the collection's load; with ensureSelected it also waits until an item is
        /// selected (loads that end without a selection are waited past).
        /// </summary>
        public static async Task WaitOnLoadAsync<TEntity>(this ILoadableCollectionEx<TEntity> collection, bool ensureSelected, bool checkCollectionFirst = true)
        {
            await ((ILoadableCollection<TEntity>)collection).WaitOnLoadAsync(checkCollectionFirst);

            if (ensureSelected && !collection.HasSelection)
            {
                await collection.SelectedChanged.Where(selected => selected != null).FirstAsync();
            }
        }

        /// <summary>
        /// InitLoad in the filters' terms: the load runs only while condition holds, orderBy orders
        /// the loaded items, afterCollectionClear runs once the old items are gone and onItemsAdded
        /// gives the input the load was made for (its load token).
        /// </summary>
        public static void InitLoad<T>(this ILoadableCollection<T> collection,
            Func<CancellationToken, Task<IEnumerable<T>>> loadFunc,
            Func<bool> condition,
            Func<IEnumerable<T>, IEnumerable<T>> orderBy = null,
            Action afterCollectionClear = null,
            Func<object> onItemsAdded = null)
        {
            collection.InitLoad(
                afterCollectionClear == null
                    ? loadFunc
                    : token =>
                    {
                        afterCollectionClear();
                        return loadFunc(token);
                    },
                condition, orderBy, null, onItemsAdded);
        }

        /// <summary>
        /// InitLoad whose load token is the latest input the load was made for.
        /// </summary>
        public static void InitLoad<T>(this ILoadableCollection<T> collection,
            Func<CancellationToken, Task<IEnumerable<T>>> loadFunc,
            Func<bool> canLoad,
            Func<IEnumerable<T>, IEnumerable<T>> transformFunc,
            Func<object> latestInput)
        {
            collection.InitLoad(loadFunc, canLoad, transformFunc, null, latestInput);
        }

        public static async Task CollectionErroredAsync<T>(this ILoadableCollectionEx<T> collection)
            where T : Entity
        {
            if (collection.Selected != null)
                return; // Don't wait for errors if something is already selected

            // Waits for the next exception only; errors raised before the call are not seen.
            await collection.ThrownExceptions.FirstAsync();
        }

        public static async Task CollectionReadyAsync<T>(this ILoadableCollectionEx<T> collection)
            where T : Entity
        {
            if (collection.Selected != null)
                return; // Don't wait for loading if something is already selected

            await collection.Loaded.FirstAsync();
        }
    }
}
