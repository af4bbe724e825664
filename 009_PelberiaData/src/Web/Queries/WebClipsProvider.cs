/*
 * Fetches editor clips and slide images from the remote editor service and wraps clip results as
 * CustomerClipState. The single-clip and slide calls check one response each and throw on failure.
 * The playlist and invitation reads go through PagedResponseExtensions.ReadAll with a selector
 * that takes Items out of each page. The overload that takes an expected count calls the plain
 * GetClips and wraps the sequence in a DataResult.
 */
using Pelberia.Api.Commands.Editor;
using Pelberia.Client;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Queries
{
    public class WebClipsProvider : IDataClipsProviderEx, IDataClipsProvider
    {
        private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
        private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

        public WebClipsProvider(Func<CancellationToken, ISynergyClient> clientFactory, Func<CancellationToken, CancellationToken> ctsFactory)
        {
            _clientFactory = clientFactory;
            _ctsFactory = ctsFactory;
        }

        public async Task<CustomerClip?> GetClip(string clipId, CancellationToken cancellation = default)
        {
            var response = await _clientFactory.Invoke(cancellation).Editor.CustomerClips.Get(clipId, _ctsFactory(cancellation));
            ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving single clip");
            return response.Result;
        }

        public async Task<IEnumerable<CustomerClipState>> GetClips(string editId, CancellationToken cancellation = default)
        {
            var client = _clientFactory.Invoke(cancellation);
            // The selector uses the null-forgiving operator on Result, so each page read here is
            // expected to carry a Result.
            var editorClips = await PagedResponseExtensions.ReadAll("retrieving edit playlist", async (alreadyRead) => await client.Editor.CustomerClips.GetPlaylist(editId, alreadyRead, cancellationToken: _ctsFactory(cancellation)), r => r.Result!.Items);
            // Select is lazy, so new CustomerClipState wrappers are built each time the returned
            // sequence is enumerated.
            return editorClips.Select(a => new CustomerClipState(a));
        }

        public async Task<DataResult<IEnumerable<CustomerClipState>>> GetClips(string editId, int expectedCount, CancellationToken cancellation = default)
        {
            var data = new DataResult<IEnumerable<CustomerClipState>>()
            {
                Result = await GetClips(editId, cancellation)
            };
            return data;
        }

        public async Task<IEnumerable<CustomerClipState>> GetInvitationClips(string inviteId, CancellationToken cancellation = default)
        {
            var client = _clientFactory.Invoke(cancellation);
            // Reads the playlist through the invitation endpoint page by page, the same way
            // GetClips reads the playlist of an edit.
            var editorClips = await PagedResponseExtensions.ReadAll("retrieving edit playlist from invite", async (alreadyRead) => await client.Editor.CustomerClips.ProcessEditInvitation(inviteId, alreadyRead, cancellationToken: _ctsFactory(cancellation)), r => r.Result!.Items);
            return editorClips.Select(a => new CustomerClipState(a));
        }

        public async Task<byte[]?> GetSlide(Guid slideId, CancellationToken cancellation = default)
        {
            var response = await _clientFactory.Invoke(cancellation).Editor.CustomerClips.GetSlide(slideId, _ctsFactory(cancellation));
            ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving slide image");
            var content = response.Result;
            // The response stream and the memory buffer are both disposed when the method returns,
            // after the whole slide has been copied into one byte array.
            using var data = content.Data;
            using var ms = new MemoryStream();
            await data.CopyToAsync(ms);
            return ms.ToArray();
        }
    }
}
