/*
 * Extends the base practice session service with the practice versions of the multi-game calls.
 * One returns events grouped per DataFilter with optional progress reporting, and the other looks
 * up games by session ids.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Data.Service;

public interface IPracticeSessionsDataService : IPracticeSessionsDataServiceBase
{
    Task<IReadOnlyDictionary<DataFilter, IEnumerable<IMultiGameGame>>> GetMultiSessionEvents(DataFilter[] filters, IProgress<string> progressReporter = null, CancellationToken cancellation = default);

    Task<IEnumerable<IMultiGameGame>> GetMultiSessionGames(string[] sessionIds, CancellationToken cancellationToken = default);
}
