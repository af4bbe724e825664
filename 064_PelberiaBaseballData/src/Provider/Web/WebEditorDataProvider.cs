/*
 * Forwards customer clips and customer edits to the web client's editor endpoints for creation.
 */
using Pelberia.Api.Commands.Editor;
using Pelberia.Client;
using LanvaLix.Editor;
using System;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Provider.Web;

internal sealed class WebEditorDataProvider : WebDataProviderBase, IEditorDataProvider
{
    internal WebEditorDataProvider(ISynergyClient webClient) : base(webClient) { }

    public Task Create(CustomerClip clip) => _webClient.Editor.CustomerClips.Create(clip);

    /// <summary>
    /// Awaiting the call discards its response, so callers see only completion or an exception.
    /// </summary>
    public async Task Create(CustomerEdit customerEdit)
    {
        await _webClient.Editor.CustomerEdits.Create(customerEdit);
    }
}
