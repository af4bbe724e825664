/*
 * An awaitable preparation step that takes data filters, the current user, a filter mode and an
 * optional cancellation token.
 */
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Core.Services.Scouting;

public interface IScoutingContextBuilder
{
    Task PrepareAsync(
        IReadOnlyList<DataFilter> filters,
        User currentUser,
        DataFilterMode mode,
        CancellationToken cancellationToken = default);
}
