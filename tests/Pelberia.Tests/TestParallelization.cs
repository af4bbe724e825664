using System.Reflection;
using Xunit.Sdk;

// The headless UI tests share Avalonia's one dispatcher and its static services: tests run one class
// at a time, so a plain test's use of them cannot race a UI test's session.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
// The classes and their tests run in the order of their names, the same on every machine and run.
[assembly: Xunit.TestCollectionOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.Tests")]
[assembly: Xunit.TestCaseOrderer("Pelberia.Tests.ByNameOrderer", "Pelberia.Tests")]
[assembly: Pelberia.Tests.FreshLoadedQueue]

namespace Pelberia.Tests
{
    /// <summary>
    /// Each test leaves Avalonia's queue of controls awaiting their Loaded event empty: a control left
    /// in it waits on the test's dispatcher, which goes with the test, and while it waits no control
    /// of a later test is queued to the new one (a window never loaded, so its view model was never
    /// activated).
    /// </summary>
    public sealed class FreshLoadedQueueAttribute : BeforeAfterTestAttribute
    {
        private static readonly MethodInfo Reset = typeof(Avalonia.Controls.Control)
            .GetMethod("ResetLoadedQueueForUnitTests", BindingFlags.NonPublic | BindingFlags.Static)!;

        private static readonly System.Type MediaContext = typeof(Avalonia.Visual).Assembly.GetType("Avalonia.Media.MediaContext")!;
        private static readonly FieldInfo MediaContextDispatcher = MediaContext.GetField("_dispatcher", BindingFlags.NonPublic | BindingFlags.Instance)!;
        private static readonly PropertyInfo Locator = typeof(Avalonia.AvaloniaLocator).GetProperty("CurrentMutable", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)!;
        private static readonly FieldInfo UIThread = typeof(Avalonia.Threading.Dispatcher).GetField("s_uiThread", BindingFlags.NonPublic | BindingFlags.Static)!;
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// A media context made while no test's locator scope was open (a control touched between two
        /// tests) stays in the locator that each test's own falls back on, and posts its renders, and
        /// so every layout pass, to a dispatcher gone with its test: no later window's new page was
        /// ever laid out. Each test whose media context is not of its own dispatcher gets a new one.
        /// </summary>
        /// <remarks>
        /// A thread an earlier test left running (work of its program posted to the UI) may ask for the UI dispatcher
        /// while this test's platform is being set up, before the platform has given its own: Avalonia then makes one
        /// over no loop, which takes every thread for the UI thread, runs no timer and cannot be waited on (an async test
        /// stopped at its first await with PlatformNotSupportedException, and its program, left half signed in, failed
        /// later tests). That dispatcher, which the test's platform and application now hold, is given the platform's
        /// loop, with what was queued on it and its timers.
        /// </remarks>
        public override void Before(MethodInfo methodUnderTest)
        {
            var locator = Locator.GetValue(null)!;
            var getService = locator.GetType().GetMethod("GetService", new[] { typeof(System.Type) })!;
            if (UIThread.GetValue(null) is Avalonia.Threading.Dispatcher { SupportsRunLoops: false } dispatcher
                && getService.Invoke(locator, new object[] { typeof(Avalonia.Threading.IDispatcherImpl) }) is Avalonia.Controls.Platform.ManagedDispatcherImpl loop)
            {
                var type = typeof(Avalonia.Threading.Dispatcher);
                foreach (var name in new[] { "_impl", "_controlledImpl", "_pendingInputImpl" })
                {
                    type.GetField(name, Private)!.SetValue(dispatcher, loop);
                }
                loop.Timer += type.GetMethod("OnOSTimer", Private)!.CreateDelegate<System.Action>(dispatcher);
                loop.Signaled += type.GetMethod("Signaled", Private)!.CreateDelegate<System.Action>(dispatcher);
                type.GetField("_signaled", Private)!.SetValue(dispatcher, false);
                type.GetMethod("RequestForegroundProcessing", Private)!.Invoke(dispatcher, null);
                type.GetField("_osTimerSetTo", Private)!.SetValue(dispatcher, null);
                type.GetMethod("UpdateOSTimer", Private)!.Invoke(dispatcher, null);
            }
            var context = getService.Invoke(locator, new object[] { MediaContext });
            if (context == null || MediaContextDispatcher.GetValue(context) == UIThread.GetValue(null)) return;
            var bind = locator.GetType().GetMethod("Bind")!.MakeGenericMethod(MediaContext).Invoke(locator, null)!;
            bind.GetType().GetMethod("ToConstant")!.MakeGenericMethod(MediaContext).Invoke(bind, new object?[] { null });
        }

        public override void After(MethodInfo methodUnderTest) => Reset.Invoke(null, null);
    }
}
