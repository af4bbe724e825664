/*
 * Holds one static flag, SupportsRangeNotifications, fixed at true, plus an empty constructor.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Splat;

namespace ReactiveUI.Compat
{
    internal class RxApp
    {
        public static bool SupportsRangeNotifications { get; } = true;

        public RxApp()
        {
        }
    }
}
