/*
 * Forwards clip information to the encode service with one PUT call. The request goes to the
 * encode base address under "talnera" and "update-clip-info", with the clip info object as the
 * body. There are no local checks, so a null argument is handed to the web API client as is.
 */
using Pelberia.Api.Commands.Encode;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Encode.TalneRa;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Encode
{
    /// <summary>
    /// Sends clip info for TalneRa to the encode service.
    /// </summary>
    public class TalneRaCommands : ITalneRaCommands
    {
        private readonly IWebClientSettings _settings;
        private readonly IUriBuilder _uriBuilder;
        private readonly IWebApiClient _webApiClient;

        public TalneRaCommands(
            IWebClientSettings settings,
            IUriBuilder uriBuilder,
            IWebApiClient webApiClient)
        {
            _settings = settings;
            _uriBuilder = uriBuilder;
            _webApiClient = webApiClient;
        }

        public Task<Response> UpdateClipInfo(TalneRaClipInfo clipInfo)
        {
            var uri = _uriBuilder.Create(_settings.EncodeBaseAddress, "talnera", "update-clip-info");
            return _webApiClient.Put<TalneRaClipInfo, Response>(uri, clipInfo);
        }
    }
}
