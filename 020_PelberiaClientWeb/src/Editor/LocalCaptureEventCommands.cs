/*
 * Points the inherited ReadWriteCommands operations at {EditorBaseAddress}/localcaptureevents. The
 * class only supplies that path and adds no methods of its own.
 */
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public class LocalCaptureEventCommands : ReadWriteCommands<LocalCaptureEvent>, ILocalCaptureEventCommands
    {
        private readonly IWebClientSettings settings;

        public LocalCaptureEventCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath => settings.EditorBaseAddress + "/localcaptureevents";
    }
}
