/*
 * Tracks whether a service is reachable by pinging it, with the refresh interval chosen from the
 * last result: the online interval after a success and the offline one after a failure. The first
 * ping runs lazily, when the AsyncLazy is first awaited through IsAvailable or SetStatus. Until
 * then the observable stream holds false. Subscribers and LastStatus see a smoothed value in which
 * one failed ping right after a success still reads as available, while IsAvailable returns the
 * latest ping result itself.
 */
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Composition.ServiceAvailability;
using Pelberia.Data.Utils;

namespace Pelberia.Data.Web.ServiceAvailability
{
    internal class PingingServiceAvailability : IServiceAvailability
    {
        private readonly AsyncLazy<ExpiringValue<bool>> _lastServiceStatus;
        private readonly System.Reactive.Subjects.BehaviorSubject<bool> _serviceAvailabilityStream;
        private readonly Ping _ping;
        public Exception LastError
        {
            get { return _ping.LastError; }
            private set { _ping.LastError = value; }
        }

        public PingingServiceAvailability(TimeSpan serviceStatusRefreshWhenOnline, TimeSpan serviceStatusRefreshWhenOffline, TimeSpan servicePingTimeout, string url, Func<HttpClient> httpClientFactory = null)
        {
            // The timeout must be shorter than both refresh intervals so that a ping ends before
            // the next one is due. Equal values are rejected too.
            if (servicePingTimeout >= serviceStatusRefreshWhenOffline)
            {
                throw new ArgumentOutOfRangeException(nameof(servicePingTimeout), "servicePingTimeout must be faster in duration than serviceStatusRefreshWhenOffline");
            }

            if (servicePingTimeout >= serviceStatusRefreshWhenOnline)
            {
                throw new ArgumentOutOfRangeException(nameof(servicePingTimeout), "servicePingTimeout must be faster in duration than serviceStatusRefreshWhenOnline");
            }

            _ping = new Ping(url, servicePingTimeout, httpClientFactory);

            _serviceAvailabilityStream = new System.Reactive.Subjects.BehaviorSubject<bool>(false);
            _lastServiceStatus = new AsyncLazy<ExpiringValue<bool>>(() => InitializeLastStatus(_ping, serviceStatusRefreshWhenOnline, serviceStatusRefreshWhenOffline));
        }

        private async Task<ExpiringValue<bool>> InitializeLastStatus(Ping pinger, TimeSpan serviceStatusRefreshWhenOnline, TimeSpan serviceStatusRefreshWhenOffline)
        {
            var initialized = await pinger.PingSuccessful(CancellationToken.None);

            var expiringValue = ExpiringValue<bool>.CreateWithValueFactory(
                lastResult => lastResult ? serviceStatusRefreshWhenOnline : serviceStatusRefreshWhenOffline,
                initialized,
                pinger.PingSuccessful);

            // With the pairs PairWithPrevious yields, the Select keeps the current value unless
            // the previous value was true and the current one false. For pings true, false, false,
            // the stream publishes true, true, false, so reporting offline takes two failures in a
            // row.
            expiringValue
                .PairWithPrevious(false)
                .Select(
                    pair => !pair.PreviousValue || pair.CurrentValue ? pair.CurrentValue : true)
                .Subscribe(_serviceAvailabilityStream);

            return expiringValue;
        }

        public async Task<bool> IsAvailable()
        {
            var result = await _lastServiceStatus;
            return result.Value;
        }

        public bool LastStatus => _serviceAvailabilityStream.Value;

        /// <summary>
        /// Awaiting the lazy status here can run the first ping before the supplied value is
        /// stored. The timestamp and value are then handed to the ExpiringValue's Set.
        /// </summary>
        public async void SetStatus(DateTime timeStamp, bool available, Exception error = null)
        {
            var expiringStatus = await _lastServiceStatus;
            expiringStatus.Set(timeStamp, available);

            LastError = error;
        }

        public async void Dispose()
        {
            // Nothing is disposed if the status was never requested, which also keeps disposal
            // from triggering a ping.
            if (_lastServiceStatus.IsValueCreated)
            {
                var expiringStatus = await _lastServiceStatus;
                expiringStatus.Dispose();
            }
        }

        /// <summary>
        /// Because the stream is a BehaviorSubject, each new observer receives its current value
        /// first and later changes after that.
        /// </summary>
        public IDisposable Subscribe(IObserver<bool> observer)
        {
            return _serviceAvailabilityStream.Subscribe(observer);
        }
    }
}
