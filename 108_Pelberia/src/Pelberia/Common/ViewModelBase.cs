/*
 * Base for view models that shows busy messages, owns child disposables and runs work on the UI
 * thread. Busy messages are inserted at the front of a reactive list whose changes raise IsBusy
 * and BusyContent, so the newest message is shown, and every list edit goes through the UI
 * invoker. One static invoker is shared by all view models. The static constructor picks a
 * ReactiveUI main-thread scheduler invoker, or an inline one under a unit test runner, and
 * InitializeInvokeOnUI can replace it.
 */
using ReactiveUI;
using Splat;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Common
{
    public abstract class ViewModelBase : ReactiveObject, IDisposable, IDisposableParent
    {
        #region Classes
        internal class RxAppUIInvoker : IUIInvoker
        {
            /// <summary>
            /// Captured when the first instance is created, which happens in ViewModelBase's static
            /// constructor, so it is the thread that first used ViewModelBase.
            /// </summary>
            private static Thread _uiThread;

            static RxAppUIInvoker()
                => _uiThread = Thread.CurrentThread;

            Task IUIInvoker.Post(Action action)
            {
                // The Boolean? result only exists so a plain Task can be returned; it completes
                // with null after the action has run on the main thread scheduler.
                var cs = new TaskCompletionSource<Boolean?>();
                RxApp.MainThreadScheduler.Schedule("ui", (s, state) =>
                {
                    try
                    {
                        action.Invoke();
                        cs.TrySetResult(default(Boolean?));
                    }
                    catch (Exception e)
                    {
                        cs.SetException(e);
                    }

#pragma warning disable RCS1163 // Unused parameter.
                    return Disposable.Empty;
#pragma warning restore RCS1163 // Unused parameter.
                });

                return cs.Task;
            }

            Task<T> IUIInvoker.Post<T>(Func<Task<T>> action)
            {
                var cs = new TaskCompletionSource<T>();
                RxApp.MainThreadScheduler.Schedule("ui", (s, state) =>
                {
                    try
                    {
                        // The action's task outcome is forwarded through ContinueWith, while a
                        // synchronous throw from the call itself is caught below. A faulted task
                        // passes its whole AggregateException, so awaiting the result rethrows
                        // that AggregateException.
                        action.Invoke()
                            .ContinueWith(v =>
                            {
                                if (v.IsFaulted)
                                {
                                    cs.TrySetException(v.Exception);
                                }
                                else if (v.IsCanceled)
                                {
                                    cs.TrySetCanceled();
                                }
                                else
                                {
                                    cs.TrySetResult(v.Result);
                                }
                            });
                    }
                    catch (Exception e)
                    {
                        cs.TrySetException(e);
                    }

#pragma warning disable RCS1163 // Unused parameter.
                    return Disposable.Empty;
#pragma warning restore RCS1163 // Unused parameter.
                });

                return cs.Task;
            }

            Boolean IUIInvoker.IsUIThread => _uiThread == Thread.CurrentThread;
        }

        internal class DelegateUIInvoker : IUIInvoker
        {
            private Func<Action, Task> _post;

            private Func<Boolean> _isui;

            public DelegateUIInvoker(Func<Action, Task> post, Func<Boolean> isui)
            {
                _post = post;
                _isui = isui;
            }

            Task IUIInvoker.Post(Action action) => Post(action);

            /// <summary>
            /// The async lambda becomes an async void Action, so awaiting Post only waits until the
            /// lambda reaches its first await. The real result or exception arrives through cs,
            /// which the final await waits on.
            /// </summary>
            async Task<T> IUIInvoker.Post<T>(Func<Task<T>> action)
            {
                var cs = new TaskCompletionSource<T>();

                await Post(async () =>
                {
                    try
                    {
                        cs.SetResult(await action.Invoke());
                    }
                    catch (Exception e)
                    {
                        cs.SetException(e);
                    }
                });

                return await cs.Task;
            }

            private Task Post(Action action) => _post.Invoke(action);

            Boolean IUIInvoker.IsUIThread => _isui.Invoke();
        }

        private interface IUIInvoker
        {
            Task Post(Action action);
            Task<T> Post<T>(Func<Task<T>> action);
            Boolean IsUIThread
            {
                get;
            }
        }
        #endregion

        #region Fields
        private static IUIInvoker _invoker;

        private readonly CompositeDisposable _childDisposables = new CompositeDisposable();

        private readonly ReactiveList<String> _busyMessages = new ReactiveList<String>();
        #endregion

        public ViewModelBase()
        {
            // Only emptiness changes affect IsBusy, while any list change can alter the front
            // entry that BusyContent shows.
            _busyMessages.IsEmptyChanged
                .Subscribe(_ => this.RaisePropertyChanged(nameof(IsBusy)));

            _busyMessages.Changed
                .Subscribe(_ => this.RaisePropertyChanged(nameof(BusyContent)));
        }

        ~ViewModelBase()
        {
            // Disposal is posted to the UI thread unless the finalizer already runs on it, and is
            // skipped if Dispose already ran.
            if (!IsDisposed)
            {
                EnsureInvokeOnUI(() => Dispose(false));
            }
        }

        #region Properties
        protected Boolean IsDisposing
        {
            get;
            private set;
        }

        protected Boolean IsDisposed
        {
            get;
            private set;
        }

        public Boolean IsBusy => !_busyMessages.IsEmpty;

        public String BusyContent => _busyMessages.FirstOrDefault();
        #endregion

        public void Dispose()
        {
            if (IsDisposed)
                return;

            // IsDisposing is true only while Dispose(true) and its overrides run.
            IsDisposing = true;
            Dispose(true);
            GC.SuppressFinalize(this);
            IsDisposing = false;
            IsDisposed = true;
        }

        protected virtual void Dispose(Boolean disposing)
        {
            _childDisposables?.Dispose();
        }

        protected IDisposable MakeBusy(String message, CancellationToken cancellation = default)
        {
            EnsureInvokeOnUI(() => _busyMessages.Insert(0, message));

            var disposer = new CompositeDisposable();

            // Disposing removes the entry at the front of the list, if any is left.
            disposer.Add(Disposable.Create(() =>
            {
                EnsureInvokeOnUI(() =>
                {
                    if (!_busyMessages.IsEmpty)
                    {
                        _busyMessages.RemoveAt(0);
                    }
                });
            }));

            // Cancelling the token disposes the whole composite and so removes the message.
            // Because the registration itself is in the composite, an earlier Dispose also
            // unregisters it, and CompositeDisposable ignores any repeat disposal.
            disposer.Add(cancellation.Register(disposer.Dispose));

            return disposer;
        }

        protected void MakeBusy<T>(String message, IObservable<T> cancellation)
        {
            var busy = MakeBusy(message);
            // Only the first value from the observable clears the message; a sequence that never
            // produces a value leaves it in place.
            cancellation.Take(1).Subscribe(_ => busy.Dispose())
                .DisposeWith(this);
        }

        public void ChangeBusyContent(String message, params Object[] args)
        {
            // Nothing happens when no busy message is shown.
            if (_busyMessages.IsEmpty)
            {
                return;
            }

            // Formatting happens only when arguments are given, so a message with braces passes
            // unchanged without them. For example, ("Loading {0} of {1}", 3, 10) replaces the
            // front entry with "Loading 3 of 10".
            if (args.Length > 0)
            {
                message = String.Format(message, args);
            }

            var formattedMessage = message;

            EnsureInvokeOnUI(() =>
            {
                // Checked again on the UI thread because the list may have emptied between the
                // first check and the posted action.
                if (!_busyMessages.IsEmpty)
                {
                    _busyMessages[0] = formattedMessage;
                }
            });
        }

        void IDisposableParent.AddChildDisposable(IDisposable disposable) => _childDisposables.Add(disposable);

        /// <summary>
        /// Replaces the invoker for every view model. isUI reports whether the caller is on the UI
        /// thread, and invokeCallback runs an action there.
        /// </summary>
        public static void InitializeInvokeOnUI(Func<Boolean> isUI, Func<Action, Task> invokeCallback)
        {
            _invoker = new DelegateUIInvoker(invokeCallback, isUI);
        }

        public static async Task<T> EnsureInvokeOnUI<T>(Func<Task<T>> action) 
        {
            if (_invoker.IsUIThread)
            {
                return await action.Invoke();
            }
            else
            {
                return await InvokeOnUI<T>(action);
            }
        }

        public static Task EnsureInvokeOnUI(Action action)
        {
            // On the UI thread the action runs inline, so its exceptions reach the caller directly
            // rather than through the returned task.
            if (_invoker.IsUIThread)
            {
                action.Invoke();
                return Task.CompletedTask;
            }
            else
            {
                return InvokeOnUI(action);
            }
        }

        public static Task<T> InvokeOnUI<T>(Func<Task<T>> action) => _invoker.Post(action);

        public static Task InvokeOnUI(Action action) => _invoker.Post(action);

        public static Boolean InUnitTestRunner()
        {
            return ModeDetector.InUnitTestRunner();
        }

        static ViewModelBase()
        {
            // Under a test runner, actions run inline and every thread counts as the UI thread.
            _invoker = !InUnitTestRunner() ? new RxAppUIInvoker() : new DelegateUIInvoker(a => { a.Invoke(); return Task.CompletedTask; }, () => true);
        }
    }
}
