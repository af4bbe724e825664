/*
 * Drops the keys from a keyed cache change stream and mirrors the changes into a source list until
 * the returned subscription is disposed.
 */
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;

namespace Pelberia.Client;

public static class SourceListExtensions
{


    public static IDisposable PopulateIntoSourceList<T, TKey>(this IObservable<IChangeSet<T, TKey>> sourceCacheConnected, ISourceList<T> sourceList)
     where TKey : notnull
    {
        return sourceCacheConnected.RemoveKey().PopulateInto(sourceList);
    }

}
