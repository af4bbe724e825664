/*
 * Fetches text overlays and their image bytes from the editor service, passing the caller's token
 * directly to each request. An image whose data stream is missing, unreadable or empty is reported
 * as an HttpRequestException carrying a not-found status.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Polly.Timeout;
using Pelberia.Client;
using Pelberia.Client.Data.Web;
using Pelberia.Client.Data.Web.Utils;
using Pelberia.Data.Queries;
using LanvaLix.Editor;
using LanvaLix;

namespace Pelberia.Data.Web.Queries;

public class WebTextOverlaysProvider : IDataTextOverlaysProvider
{
	private readonly Func<CancellationToken, ISynergyClient> _clientFactory;

	public WebTextOverlaysProvider(Func<CancellationToken, ISynergyClient> clientFactory) {
		_clientFactory = clientFactory;
	}

	public async Task<TextOverlay> Get(string textOverlayId, CancellationToken cancellation = default) {
		var response = await _clientFactory(cancellation).Editor.TextOverlays.Get(textOverlayId, cancellation);
		ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving text overlay for a clip");
		return response.Result;
	}

	public async Task<byte[]> GetImage(string imageId, CancellationToken cancellation = default) {
		// Guid.Parse throws for an id that is not a GUID, before any request is made.
		var textOverlayGuid = Guid.Parse(imageId);
		var response = await _clientFactory(cancellation).Editor.TextOverlays.GetImage(textOverlayGuid, cancellation);

		ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving image for a text overlay");
		byte[] emptyArray = [];
		// Bytes are read only when the result has a readable data stream. Otherwise the empty
		// array is used, which then triggers the not-found exception below.
		byte[] text = response.Result?.Data?.CanRead is true == true
				? await response.Result.Data.ReadBytes()
				: emptyArray;

		var textOverlayNotFound = new HttpRequestException("Image size zero");
		// The status is stored in the exception's Data dictionary under StatusCode, so a handler
		// reading that entry can treat an empty image like an HTTP 404.
		textOverlayNotFound.Data["StatusCode"] = System.Net.HttpStatusCode.NotFound;
		if (text.Length == 0) throw textOverlayNotFound;

		return text;
	}
}
