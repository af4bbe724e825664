/*
 * Runs an action with change notifications held back on a list proxy and, when the proxy's source
 * is an ObservableCollectionEx, on that source as well.
 */
using Pelberia.Controls;
using Pelberia.Editor.ViewModel.Utilities;
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel;

internal static class ListProxyExtensions
{
    public static void DoWithSuppressNotificationOfUnderlyingCollection<T>(
        this ListProxy<T> proxy,
        Action action)
        where T : class
    {
        IEnumerable<T>? originalItems = proxy.OriginalItems;
        if (originalItems is ObservableCollectionEx<T> observableCollection)
        {
            // The proxy's suppression wraps the source collection's, so both are in effect while
            // the action runs.
            proxy.DoWithSuppressNotification(() => observableCollection.DoWithSupressNotification(action));
        }
        else
        {
            proxy.DoWithSuppressNotification(action);
        }
    }
}
