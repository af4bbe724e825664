/*
 * Publishes loading status text prefixed with the elapsed time. Statuses pushed through OnNext
 * reach subscribers on the UI thread, and they are combined with a timer so the shown duration
 * keeps advancing between status changes.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Pelberia.Common;

namespace TelvaRia.Core.Extensions
{
    public class LoadingStatusSubject : ISubject<string>
    {
        private readonly Subject<string> _statusSubject = new Subject<string>();
        private Func<string, TimeSpan, string> _format;
        private IObservable<string> _observable;
        private TimeSpan _maxUpdateInterval;

        public LoadingStatusSubject(Func<string, TimeSpan, string> format = null, TimeSpan? maxUpdateInterval = null)
        {
            // The default output is minutes:seconds followed by the status; for example, 75
            // seconds and "Loading" give "01:15 Loading".
            _format = format ?? ((st, dur) => dur.ToString(@"mm\:ss") + " " + st);
            _maxUpdateInterval = maxUpdateInterval ?? TimeSpan.FromMilliseconds(500);
        }

        public void OnCompleted()
        {
            _statusSubject.OnCompleted();
        }

        public void OnError(Exception error)
        {
            _statusSubject.OnError(error);
        }

        public void OnNext(string value)
        {
            ViewModelBase.EnsureInvokeOnUI(() => _statusSubject.OnNext(value));
        }

        public string Format(string status, TimeSpan? timeSpan = null)
        {
            return _format(status, timeSpan ?? TimeSpan.Zero);
        }

        public IDisposable Subscribe(IObserver<string> observer)
        {
            // Built once and reused. CombineLatest emits nothing until the first status arrives,
            // then re-formats on every tick and on every status. StartWith supplies a zero
            // duration so the first status shows at once.
            _observable ??= Observable
                .Interval(_maxUpdateInterval)
                .TotalTimeInterval()
                .StartWith(default(TimeInterval<long>))
                .ObserveOnUI()
                .CombineLatest(
                    _statusSubject,
                    (dur, status) => Format(status, dur.Interval));

            return _observable.Subscribe(observer);
        }
    }
}
