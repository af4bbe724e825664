using System.Collections.Concurrent;
using Pelberia.Controls;
using Pelberia.Editor.Model.Events;

namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// The stored filter operator (Or/And) of each grid column: one set shared by all views and one set
/// per view. A change in any set is raised by this object, so one handler saves them all.
/// </summary>
public class PersistentFilterOperatorOptions : FilterOperatorOptions
{
    private readonly ConcurrentDictionary<PresentationViewType, PersistentFilterOperatorOptions> _views = new();

    /// <summary>
    /// Filters without a column id are skipped; those without a view go to the shared set.
    /// </summary>
    public static PersistentFilterOperatorOptions CreateFrom(IEnumerable<FilterOperator>? filterOperators)
    {
        var options = new PersistentFilterOperatorOptions();
        foreach (var filterOperator in filterOperators ?? Enumerable.Empty<FilterOperator>())
        {
            if (string.IsNullOrEmpty(filterOperator.ColumnId))
            {
                continue;
            }

            var target = filterOperator.View is { } view ? options.ForView(view) : options;
            target.ColumnIdIsFilterOrDictionary[filterOperator.ColumnId] = filterOperator.Option;
        }

        return options;
    }

    public PersistentFilterOperatorOptions ForView(PresentationViewType view)
        => _views.GetOrAdd(view, _ =>
        {
            var viewOptions = new PersistentFilterOperatorOptions();
            viewOptions.FilterOperatorOptionChanged += (_, e) => OnFilterOperatorOptionChanged(e);
            return viewOptions;
        });

    public List<FilterOperator> FilterOperatorsAsList()
        => ColumnIdIsFilterOrDictionary
            .Select(x => new FilterOperator { ColumnId = x.Key, Option = x.Value })
            .Concat(_views.SelectMany(v => v.Value.ColumnIdIsFilterOrDictionary
                .Select(x => new FilterOperator { View = v.Key, ColumnId = x.Key, Option = x.Value })))
            .ToList();
}
