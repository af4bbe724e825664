/*
 * Extends the clips provider with a per-edit lookup that takes an expected count and returns the
 * clips wrapped in a DataResult.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Data.Entities;

namespace Pelberia.Data.Queries;

public interface IDataClipsProviderEx : IDataClipsProvider
{
	Task<DataResult<IEnumerable<CustomerClipState>>> GetClips(string editId, int expectedCount, CancellationToken cancellation = default);
}
