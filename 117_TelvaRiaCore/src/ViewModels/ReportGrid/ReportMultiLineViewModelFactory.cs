/*
 * Turns a multi-report into comparison rows; any other report goes to the base factory. Root rows
 * from each sub-report are grouped by expression, and each group becomes one multi-line row whose
 * children are lined up across the group by the string key of each child's ReportId. Where a
 * sub-report has no matching child, an empty placeholder line fills its slot. The finished rows
 * then go through MultiRowUtils for a last adjustment.
 */
using Pelberia;
using TelvaRia.Core.ViewModels.DataPanel;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class ReportMultiLineViewModelFactory : DefaultReportLineViewModelFactory
{
    public override IEnumerable<IReportRow> CreateRootRows(TaggingReport sourceReport)
    {
        // Only a MultiTaggingReport takes the multi-line path; the cast holds because
        // CreateRootRowsInternal builds only TagReportMultiLineViewModel rows.
        if (sourceReport is MultiTaggingReport multiReport)
        {
            List<TagReportMultiLineViewModel> rootRows = CreateRootRowsInternal(multiReport).Cast<TagReportMultiLineViewModel>().ToList();
            MultiRowUtils.UpdateRootRowsIfSingleChildGroup(rootRows);
            return rootRows;
        }
        else
        {
            return base.CreateRootRows(sourceReport);
        }
    }

    private IEnumerable<IReportRow> CreateRootRowsInternal(MultiTaggingReport sourceReport)
    {
        Dictionary<TagPlaceholder, List<IReportRow>> rootRowsDict = GetRootRowsExpressionsDictionary(sourceReport);

        SetCompareFlagOnRootRows(rootRowsDict);

        List<IReportRow> rootRows = new List<IReportRow>();

        foreach (TagPlaceholder expression in rootRowsDict.Select(i => i.Key))
        {
            List<IReportRow> rootRowsToCreateNode = rootRowsDict[expression];
            // The group's first row supplies model and expression, unless its model Id is empty;
            // then the first row with a non-empty Id is used, and if none has one the first row is
            // kept.
            IReportRow baseRow = rootRowsToCreateNode.First();
            if (baseRow.Model.Id.IsEmpty())
            {
                IReportRow notEmptyRow = rootRowsToCreateNode.FirstOrDefault(r => !r.Model.Id.IsEmpty());
                if (notEmptyRow != null)
                {
                    baseRow = notEmptyRow;
                }
            }
            
            // The multi-line row keeps every row of the group as its items, and its children are
            // built from those items, so it must exist before CreateMultiLineChildren runs.
            TagReportMultiLineViewModel multiLineRow = new TagReportMultiLineViewModel(baseRow.Model, baseRow.Expression, rootRowsToCreateNode);
            multiLineRow.Children = CreateMultiLineChildren(multiLineRow);
            multiLineRow.HasPlayTypeChildren = baseRow.HasPlayTypeChildren;
            rootRows.Add(multiLineRow);
        }

        return rootRows;
    }

    ///<summary>
    /// - two dimension array
    /// dimension 1: index of element in <see cref="rootMultiLineRow"/>
    /// dimension 2: dictionary of children; key = ReportId.Key.Value, value = <see cref="TagReportLineViewModel"/> 
    /// - number of dimension 1 elements is equal to number of <see cref="TagReportLineViewModel"/> in <see cref="rootMultiLineRow"/>
    ///</summary>
    private IReadOnlyCollection<TagReportMultiLineViewModel> CreateMultiLineChildren(TagReportMultiLineViewModel rootMultiLineRow)
    {
        // Each item gets a lookup of its children by ReportId key string, paired with its
        // position; ToDictionary throws if one item has two children with the same key.
        IReadOnlyCollection<IReportRow> rootRows = rootMultiLineRow.Items;

        (int collectionIndex, Dictionary<string, IReportRow> childrenRows)[] subCollectionsWithDictionaries = rootRows.Select(row => (rootRows.IndexOf(row), row.Children.ToDictionary(r => r.ReportId.Key.Value, r => r))).ToArray();

        // The first pass takes every child of item 0 as a base, so the first item's children lead,
        // in their own order.
        List<TagReportMultiLineViewModel> multiLines = CreateMultiLineChildren(rootMultiLineRow, 0, subCollectionsWithDictionaries, rootRows.Select(c => c.Children).First().ToArray()).ToList();

        // Later passes add only the children of item i that no earlier line already holds at slot
        // i. Example: item 0 has children x, y and item 1 has y, z; pass 0 gives [x, empty] and
        // [y, y], then pass 1 adds only [empty, z].
        for (int i = 1; i < rootRows.Count; i++)
        {
            HashSet<TagReportLineViewModel> matchedRows = multiLines
                            .Select(c => c.Items.ElementAt(i))
                            .OfType<TagReportLineViewModel>()
                            .ToHashSet();

            TagReportLineViewModel[] rowsToIterate = rootRows.ElementAt(i)
                            .Children.OfType<TagReportLineViewModel>()
                            .Where(r => !matchedRows.Contains(r))
                            .ToArray();

            IReadOnlyCollection<TagReportMultiLineViewModel> rootChildrenCreationResult = CreateMultiLineChildren(rootMultiLineRow, i, subCollectionsWithDictionaries, rowsToIterate);

            multiLines.AddRange(rootChildrenCreationResult);
        }

        return multiLines;
    }

    private IReadOnlyCollection<TagReportMultiLineViewModel> CreateMultiLineChildren
        (TagReportMultiLineViewModel rootMultiLineRow, int baseCollectionIndex, IReadOnlyCollection<(int rootRowIndex, Dictionary<string, IReportRow>)> subCollectionsDictionaries, IReadOnlyCollection<IReportRow> baseRowsToIterate)
    {
        IReadOnlyCollection<IReportRow> rootRows = rootMultiLineRow.Items;

        (int collectionIndex, Dictionary<string, IReportRow> childrenRows)[] subCollectionsWithDictionariesButBase = subCollectionsDictionaries.Where((d, i) => i != baseCollectionIndex).ToArray();

        List<TagReportMultiLineViewModel> multiLines = new List<TagReportMultiLineViewModel>();
        foreach (IReportRow row in baseRowsToIterate)
        {
            string reportId = row.ReportId.Key.Value;
            // There is one slot per item, and every slot gets filled: the base slot with the row,
            // each other slot with a match or a placeholder.
            List<IReportRow> subRows = Enumerable.Repeat<IReportRow>(null, rootRows.Count).ToList();
            subRows[baseCollectionIndex] = row;

            foreach ((int collectionIndex, Dictionary<string, IReportRow> childrenRows) in subCollectionsWithDictionariesButBase)
            {
                // A found child must be a TagReportLineViewModel for the cast to succeed; it is
                // flagged as a compare item, while the base row itself is not flagged here.
                TagReportLineViewModel foundTagReportLineViewModel = childrenRows.ContainsKey(reportId) ? (TagReportLineViewModel)childrenRows[row.ReportId.Key.Value] : null;
                IReportRow subRow;
                if (foundTagReportLineViewModel is not null)
                {
                    subRow = foundTagReportLineViewModel;
                    foundTagReportLineViewModel.IsCompareItem = true;
                }
                else
                {
                    subRow = new EmptyReportLineViewModel(row.Expression);
                }

                subRows[collectionIndex] = subRow;
            }

            TagReportMultiLineViewModel multiLineRow = TagReportMultiLineViewModel.CreateMultiSubLine(rootMultiLineRow, row.Model, row.Expression, subRows);
            multiLines.Add(multiLineRow);
        }

        return multiLines;
    }

    private Dictionary<TagPlaceholder, List<IReportRow>> GetRootRowsExpressionsDictionary(MultiTaggingReport sourceReport)
    {
        Dictionary<TagPlaceholder, List<IReportRow>> rootRowsDict = new Dictionary<TagPlaceholder, List<IReportRow>>();
        
        // Sub-reports are walked in order, so each group lists rows in sub-report order; a
        // sub-report that lacks an expression leaves that group shorter, so list positions need
        // not match sub-report positions.
        foreach (TaggingReport report in sourceReport.Items)
        {
            foreach (var row in base.CreateRootRowsInternal(report))
            {
                if (rootRowsDict.ContainsKey(row.Expression))
                {
                    rootRowsDict[row.Expression].Add(row);
                }
                else
                {
                    rootRowsDict.Add(row.Expression, new List<IReportRow> { row });
                }
            }
        }

        return rootRowsDict;
    }

    private void SetCompareFlagOnRootRows(Dictionary<TagPlaceholder, List<IReportRow>> rootRowsDict)
    {
        // The first row of each group stays unflagged as the reference; every later row that is a
        // TagReportLineViewModel is marked as a compare item.
        IEnumerable<IReportRow> compareRows = rootRowsDict.Values.Select(c => c.Skip(1)).Cast<IEnumerable<IReportRow>>().SelectMany(c => c);
        compareRows.OfType<TagReportLineViewModel>().DoNow(r => r.IsCompareItem = true);
    }
}
