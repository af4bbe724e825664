/*
 * Read-write client for practice sessions under the editor base address plus "/practicesessions".
 * It adds a create call that posts a dedicated request type instead of a session and gets back a
 * string. It also adds a lookup of the session linked to an edit id.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Editor;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Client.Web.Editor
{
    public sealed class PracticeSessionCommands : ReadWriteCommands<PracticeSession>,
        IPracticeSessionCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;
        public PracticeSessionCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<Response<string>> Create(CreatePracticeSessionRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = this.uriBuilder.Create(this.UrlPath);
            return await this.webApiClient.Post<CreatePracticeSessionRequest, Response<string>>(uri, request, cancellationToken);
        }

        public async Task<Response<PracticeSession>> GetByEditId(string editId, CancellationToken cancellationToken = default(CancellationToken))
        { 
            // "GetByEditId" is a literal path segment between the resource path and the edit id,
            // so its spelling has to match the server route.
            var uri = this.uriBuilder.Create(this.UrlPath, "GetByEditId", editId);
            return await this.webApiClient.Get<Response<PracticeSession>>(uri, cancellationToken);
        }

        protected override string UrlPath => $"{settings.EditorBaseAddress}/practicesessions";
    }
}
