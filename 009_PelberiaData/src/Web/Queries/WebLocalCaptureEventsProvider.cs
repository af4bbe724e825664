/*
 * Fetches a single local capture event by id through the Editor local-capture commands and wraps
 * the returned data in a LocalCaptureEventState.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client;

namespace Pelberia.Data.Web.Queries
{
    public class WebLocalCaptureEventsProvider : Data.Queries.IDataLocalCaptureEventsProvider
    {
        private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
        private readonly IUserContext _userContext;
        private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

        public WebLocalCaptureEventsProvider(Func<CancellationToken, ISynergyClient> clientFactory, IUserContext userContext, Func<CancellationToken, CancellationToken> ctsFactory)
        {
            _clientFactory = clientFactory;
            _userContext = userContext;
            _ctsFactory = ctsFactory;
        }

        public async Task<LocalCaptureEventState> Get(string localCaptureEventId, CancellationToken cancellation = default(CancellationToken))
        {
            var ct = _ctsFactory(cancellation);
            // Both the client and the request use the token derived from the caller's token. The
            // response is checked by ServiceResponseChecker before its Result is wrapped.
            var response = await _clientFactory(ct).Editor.LocalCaptureCommands.Get(localCaptureEventId, ct);
            
            ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving local capture event");

            return new LocalCaptureEventState(response.Result);
        }
    }
}
