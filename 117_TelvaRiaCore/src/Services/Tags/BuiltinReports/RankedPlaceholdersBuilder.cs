/*
 * Collects placeholder tasks with ranks in insertion order and turns them into ranked
 * placeholders. Build awaits the tasks one at a time, passing each one's rank and its list
 * position to ToRankedPlaceholder, so the position reflects insertion order, not completion order.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using TelvaRia.Core.Enums;
using TelvaRia.Core.Extensions;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public class RankedPlaceholdersBuilder
{
    private readonly List<(Task<TagPlaceholder>, PlaceholderRank)> _createTasks = new List<(Task<TagPlaceholder>, PlaceholderRank)>();

    public RankedPlaceholdersBuilder Add(TagPlaceholder placeholder, PlaceholderRank rank = PlaceholderRank.Zero)
    {
        // A ready placeholder is wrapped in a completed task so both Add overloads share one list;
        // the rank defaults to PlaceholderRank.Zero.
        _createTasks.Add(new(Task.FromResult(placeholder), rank));
        return this;
    }

    public RankedPlaceholdersBuilder Add(Task<TagPlaceholder> createPlaceholderTask,
        PlaceholderRank rank = PlaceholderRank.Zero)
    {
        _createTasks.Add(new(createPlaceholderTask, rank));

        return this;
    }

    public async Task<IReadOnlyCollection<RankedTagPlaceholder>> Build()
    {
        List<RankedTagPlaceholder> result = new List<RankedTagPlaceholder>();

        for (int i = 0; i < _createTasks.Count; i++)
        {
            RankedTagPlaceholder rankedPlaceholder = (await _createTasks[i].Item1).ToRankedPlaceholder(_createTasks[i].Item2, i);
            result.Add(rankedPlaceholder);
        }

        return result;
    }
}
