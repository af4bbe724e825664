/*
 * Loads customer edits from the editor service and wraps each one in a CustomerEditState. Single
 * lookups and id-list lookups make one request and pass the response to ServiceResponseChecker.
 * The all, sent and deleted listings page through PagedResponseExtensions.ReadAll and give it the
 * shared GenericDataModelComparer for CustomerEdit. Each request gets its token from the mapping
 * factory.
 */
using Pelberia.Client;
using Pelberia.Client.Data.Web.Utils;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;
using Pelberia.Api.Commands.Editor;

namespace Pelberia.Data.Web.Queries;

public class WebEditsProvider : IDataEditsProvider
{
	private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
	private readonly IUserContext _userContext;

	private readonly Func<CancellationToken, CancellationToken> _ctsFactory;
	/// <summary>
	/// Equality comparer passed to every ReadAll call in this class; the same instance serves all
	/// calls.
	/// </summary>
	private IEqualityComparer<CustomerEdit> _editComparer = new GenericDataModelComparer();

	public WebEditsProvider(
		Func<CancellationToken, ISynergyClient> clientFactory,
		IUserContext userContext,
		Func<CancellationToken, CancellationToken> ctsFactory) {
		_clientFactory = clientFactory;
		_userContext = userContext;
		_ctsFactory = ctsFactory;
	}

	public async Task<CustomerEditState> Get(string editId, CancellationToken cancellation = default) {
		var serverResponse = await _clientFactory(cancellation).Editor.CustomerEdits.Get(editId, _ctsFactory(cancellation));
		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "retrieving customer edits");
		return new CustomerEditState(serverResponse.Result);
	}

	public async Task<IEnumerable<CustomerEditState>> Get(string[] editIds, CancellationToken cancellation = default) {
		var serverResponse = await _clientFactory(cancellation).Editor.CustomerEdits.Get(editIds, null, null, _ctsFactory(cancellation));
		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "retrieving customer edits");
		// The returned sequence is a deferred Select, so each enumeration constructs new
		// CustomerEditState wrappers around the same results.
		return serverResponse.Result.Select(e => new CustomerEditState(e));
	}

	public async Task<IEnumerable<CustomerEditState>> GetAll(EditType? type = null, DateTime? since = null,
		CancellationToken cancellation = default) {
		// One filter object serves every page, and its Skip is overwritten before each request, so
		// pages must be fetched one after another. With Take 1000 the offsets run 0, 1000, 2000,
		// and read-only edits shared with the user are included.
		var filter = new CustomerEditsRequest {
			ModifiedSince = since,
			Take = 1000,
			Type = type,
			IncludeSharedWithMeReadOnly = true
		};

		var client = _clientFactory(cancellation);

		var edits = await PagedResponseExtensions.ReadAll<CustomerEdit>("retrieving customer edits", async alreadyRead => {
			filter.Skip = alreadyRead;
			return await client.Editor.CustomerEdits.Get(filter, _ctsFactory(cancellation));
		}, _editComparer);

		return edits.Select(e => new CustomerEditState(e));
	}

	public async Task<IEnumerable<CustomerEditState>> GetSentEdits(string originalEditId, CancellationToken cancellation = default) {
		// Same pattern as GetAll: a single filter whose Skip is set to the count already read
		// before each page of 1000.
		var filter = new GetSentEditsRequest {
			OriginEditId = originalEditId,
			Take = 1000
		};

		var client = _clientFactory(cancellation);

		var edits = await PagedResponseExtensions.ReadAll<CustomerEdit>("retrieving sent edits", async alreadyRead => {
			filter.Skip = alreadyRead;
			return await client.Editor.CustomerEdits.GetSentEdits(filter, _ctsFactory(cancellation));
		}, _editComparer);

		return edits.Select(e => new CustomerEditState(e));
	}

	public async Task<IEnumerable<CustomerEditState>> GetDeletedEdits(CancellationToken cancellation = default) {
		var client = _clientFactory(cancellation);
		// Deleted edits use positional paging arguments with a page size of 500 instead of a
		// filter object.
		var edits = await PagedResponseExtensions.ReadAll<CustomerEdit>("retrieving deleted edits", async alreadyRead =>
			await client.Editor.CustomerEdits.GetDeletedEdits(alreadyRead, 500, _ctsFactory(cancellation)), _editComparer);

		return edits.Select(e => new CustomerEditState(e));
	}
}
