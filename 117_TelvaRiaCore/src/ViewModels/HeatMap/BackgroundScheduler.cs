/*
 * Runs only the latest of a burst of requests, once no new request has come for Delay. Each
 * ScheduleAction call stores the newest work and UI callback and signals a throttled subject. When
 * the throttle fires on the main-thread scheduler, the work runs on a new task that it can poll
 * for cancellation. The UI callback then runs on the UI thread unless that run was cancelled, and
 * a new schedule call cancels a task that is still running.
 */
using ReactiveUI;
using Pelberia.Common;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.HeatMap
{
    public class BackgroundScheduler
    {
        /// <summary>
        /// Bundles one run's token and action, so TaskExecute checks the token of its own run
        /// rather than the shared field, which a later call may replace.
        /// </summary>
        public class TaskState
        {
            public Task Task { get; set; }
            public CancellationTokenSource CancellationTokenSource { get; set; }
            public Action<Func<bool>> Action { get; set; }
        }

        private Action<Func<bool>> _action;
        private Action _uiAction;
        private CancellationTokenSource _cancelationTokenSource;
        private Task _task;
        private ISubject<Unit> _delay;
        private IDisposable _subscription;

        public BackgroundScheduler(TimeSpan delay)
        {
            Delay = delay;
        }

        public void ScheduleUIAction(Action uiAction)
        {
            ScheduleAction(null, uiAction);
        }

        public bool IsPending { get; private set; }

        private string ToString(DateTime dt)
        {
            return dt.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
        }

        private DateTime _scheduleStartTime = DateTime.Now;
        public void ScheduleAction(Action<Func<bool>> action, Action uiAction)
        {
            _action = action;
            _uiAction = uiAction;

            // The subject and its throttle are built on the first call only, so Delay is read once
            // here and later changes to it have no effect.
            if (_delay == null)
            {
                _delay = new Subject<Unit>();

                // Throttle restarts its wait on every signal: with Delay at 300 ms and calls at 0,
                // 100 and 250 ms, one tick fires near 550 ms and uses what the last call stored.
                _subscription = _delay.Throttle(Delay, RxApp.MainThreadScheduler)
                    .Subscribe(_ =>
                    {
                        _timer_Tick(this, new EventArgs());
                    });
            }

            var now = DateTime.Now;
            _scheduleStartTime = now;

            // Only a task whose status is Running is cancelled; cancelling just flips the flag the
            // action polls, so the work stops only when it checks.
            if (_cancelationTokenSource != null && _task != null && _task.Status == TaskStatus.Running)
            {
                try
                {
                    _cancelationTokenSource.Cancel();
                    _task = null;
                    _cancelationTokenSource = null;
                }
                catch { }
            }

            _delay.OnNext(Unit.Default);

            IsPending = true;
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            IsPending = false;
            StartBackgroundAction();
        }

        public TimeSpan Delay { get; set; }

        private void StartBackgroundAction()
        {
            if (_action != null)
            {

                _cancelationTokenSource = new CancellationTokenSource();

                var taskState = new TaskState()
                {
                    CancellationTokenSource = _cancelationTokenSource,
                    Action = _action
                };

                _task = new Task(TaskExecute, taskState, _cancelationTokenSource.Token);

                taskState.Task = _task;

                _task.Start();
            }
            else
            {
                StartUIAction();
            }
        }

        private void StartUIAction()
        {
            if (_uiAction != null)
            {
                _uiAction();
            }
        }

        private void TaskExecute(object param)
        {
            var state = param as TaskState;
            var action = state.Action;
            if (action != null)
            {
                // The action gets a function that returns true once this run is cancelled, and it
                // is expected to poll that function.
                action(() => state.CancellationTokenSource.IsCancellationRequested);
            }

            if (!state.CancellationTokenSource.IsCancellationRequested)
            {
                // The current _uiAction field is read here, so the callback from the latest
                // schedule call runs, not necessarily the one stored with this task.
                if (_uiAction != null)
                {
                    ViewModelBase.InvokeOnUI(() => StartUIAction());
                }
            }
        }
    }
}
