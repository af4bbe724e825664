using System.Reactive.Disposables;
using Pelberia.Editor.ViewModel.Utilities;

namespace Pelberia.Editor.ViewModel;

public static class SuspendableCollectionExtensions
{
    /// <summary>
    /// Holds the collection's change notices back until the returned handle is disposed, which
    /// sends one reset notice.
    /// </summary>
    public static IDisposable SuspendNotifications(this ISuspendableNotifyCollectionChanged collection)
    {
        collection.SupressNotification = true;
        return Disposable.Create(() => collection.SupressNotification = false);
    }
}
