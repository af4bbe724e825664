/*
 * DisposeWith adds a subscription to a CompositeDisposable, so disposing the composite also ends
 * the subscription.
 */
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace Pelberia.Editor.Infrastructure.Events;

public static class EventSubscriptionExtensions
{
    public static void DisposeWith(this IEventSubscription @this, CompositeDisposable compositeDisposable)
    {
        compositeDisposable.Add(@this);
    }
}
