/*
 * Fetches generic editor items from the service: all of them, those of one type, or a single item
 * by id. Each method maps the caller's token, builds a client, makes one request, passes the
 * response with an operation phrase to ServiceResponseChecker and returns its Result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using Pelberia.Client;
using Pelberia.Client.Data.Web;
using Pelberia.Data.Queries;
using LanvaLix;
using LanvaLix.Editor;

namespace Pelberia.Data.Web.Queries;

public class WebGenericItemsProvider : IDataGenericItemsProvider
{
	private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
	private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

	public WebGenericItemsProvider(Func<CancellationToken, ISynergyClient> clientFactory, Func<CancellationToken, CancellationToken> ctsFactory) {
		_clientFactory = clientFactory;
		_ctsFactory = ctsFactory;
	}

	public async Task<IEnumerable<GenericItem>> GetAll(CancellationToken cancellation = default) {
		var ctsF = _ctsFactory(cancellation);
		var client = _clientFactory(cancellation).Editor.GenericItemCommands;
		// Both leading arguments are null and no paging loop follows, so the result holds only
		// what this single request returns.
		var serverResponse = await client.Get(null, null, ctsF);
		ServiceResponseChecker.ThrowIfFailedWhile(serverResponse, "retrieving all generic items");
		return serverResponse.Result;
	}

	public async Task<IEnumerable<GenericItem>> GetAllByType(GenericItemType type, CancellationToken cancellation = default) {
		var ctsF = _ctsFactory(cancellation);
		var response = await _clientFactory(cancellation).Editor.GenericItemCommands.GetGenericItemByType(type, ctsF);
		ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving generic items by type");
		return response.Result;
	}

	public async Task<GenericItem> GetById(string id, CancellationToken cancellation = default) {
		var ctsF = _ctsFactory(cancellation);
		var response = await _clientFactory(cancellation).Editor.GenericItemCommands.Get(id, ctsF);
		ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving generic item");
		return response.Result;
	}
}
