/*
 * Immutable argument bundle for adding several tag filters at once, pairing the filters with the
 * two logical operators that join them; both operators default to And.
 */
using System.Collections.Generic;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.StateProvider.Tags;

public class AddMultipleTagsArgs
{
    public AddMultipleTagsArgs(IReadOnlyCollection<IFilter> tags,
        LogicalOperator firstOperator = LogicalOperator.And,
        LogicalOperator chainOperator = LogicalOperator.And)
    {
        Tags = tags;
        FirstOperator = firstOperator;
        ChainOperator = chainOperator;
    }

    public IReadOnlyCollection<IFilter> Tags { get; }
    public LogicalOperator FirstOperator { get; }

    public LogicalOperator ChainOperator { get; }
}
