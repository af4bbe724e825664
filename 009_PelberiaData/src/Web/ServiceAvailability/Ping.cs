/*
 * Checks whether a service host answers by sending an HTTP OPTIONS request and reporting the
 * outcome as a bool, catching any exception the send or status check raises. A failure is stored
 * in LastError. It is logged only when its exception type differs from the previous error's or
 * when the five-minute checker has expired.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Utils;

namespace Pelberia.Data.Web.ServiceAvailability
{
    internal class Ping
    {
        /// <summary>
        /// The field is per instance, so each Ping keeps its own client factory and timeout.
        /// </summary>
        private readonly Lazy<HttpClient> _httpClient;

        private readonly string _serviceHost;

        private readonly ExpirationChecker _errorLogExpirationChecker = Utils.ExpirationChecker.Create(TimeSpan.FromMinutes(5));

        public Exception LastError { get; internal set; }

        public Ping(string serviceHost, TimeSpan servicePingTimeout, Func<HttpClient> httpClientFactory = null)
        {
            _serviceHost = serviceHost;
            // The client is created on the first ping. The default client sends no cookies or
            // credentials and times out after servicePingTimeout, while a client from a supplied
            // factory keeps whatever timeout that factory gave it.
            _httpClient = new Lazy<HttpClient>(httpClientFactory ?? (() => new HttpClient(new HttpClientHandler { PreAuthenticate = false, UseCookies = false, UseDefaultCredentials = false })
            {
                Timeout = servicePingTimeout
            }));
        }

        public async Task<bool> PingSuccessful(CancellationToken cancellation)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Options, _serviceHost))
                using (var response = await _httpClient.Value.SendAsync(request, cancellation).ConfigureAwait(false))
                {
                    // A non-success status code throws here and is handled like a network error,
                    // so the method returns false.
                    response.EnsureSuccessStatusCode();
                }

                return true;
            }
            catch (Exception ex)
            {
                // A repeated timeout logs once and then again only after the checker expires,
                // while a switch to a different exception type logs at once. Cancellation also
                // lands here and yields false.
                if (LastError?.GetType() != ex?.GetType() || _errorLogExpirationChecker.IsExpired())
                {
                    Logger.Warning(ex, "Online Service Availability Ping failed");
                    _errorLogExpirationChecker.ResetTrackTime();
                }

                // LastError is only replaced on failure, so a successful ping leaves the previous
                // error in place.
                LastError = ex;
            }

            return false;
        }
    }
}
