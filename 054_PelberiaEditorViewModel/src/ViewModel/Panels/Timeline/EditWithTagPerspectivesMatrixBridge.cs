/*
 * Builds a tag matrix. The rows come from one selected perspective and the columns from another,
 * and each cell counts the tagged clips that match both of its nodes. Init stores the player and
 * team hierarchy ids, and DoArrange then rebuilds the whole grid on a single-task scheduler. The
 * incremental handlers patch existing rows, columns and cells in place, or fall back to a full
 * Arrange. DoArrange and the data handlers (clips added or deleted, tag changes, sorting) all take
 * one shared lock. They also share a lazily built list of tagged clips, which tag changes and
 * filters reset. A filter version counter makes queued arranges skip their work once a newer
 * filter has been applied.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Controls;
using Pelberia.Data;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.ViewModel;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix;
using LanvaLix;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Matrix;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using TaggingCanvasHierarchyUpdater = Pelberia.Client.Controls.Tagging.ViewModels.TaggingCanvasHierarchyUpdater;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline
{
    /// <summary>
    /// Works as the bridge between the matrix view model and clip selection. Each cell is a
    /// MatrixCellViewModel keyed by its row node and column node, and clip navigation by incident
    /// is not offered.
    /// </summary>
    public class EditWithTagPerspectivesMatrixBridge : BridgeBase<MatrixViewModel, CustomerClipSelectionViewModel>, IMatrixBridgeWithPerspectives
    {
        /// <summary>
        /// Read through SelectedRowPerspective and changed only through SetSelectedRowPerspective.
        /// Every arrange, reorder and incremental update casts it to MatrixEditTagPerspective.
        /// </summary>
        private MatrixEditBasePerspective _selectedRowPerspective;
        private MatrixEditBasePerspective _selectedColumnPerspective;
        /// <summary>
        /// Cache behind TaggedClips; null means the next read rebuilds it from the current data
        /// items.
        /// </summary>
        private List<EditorClip> _taggedClips;
        /// <summary>
        /// Incremented by FilterApplied and read with Volatile in DoArrange. A queued arrange whose
        /// captured value no longer matches does nothing.
        /// </summary>
        private int _filterVersion;
        /// <summary>
        /// Filled once in Init and used whenever a sport tag is linked to a clip's non-sport tags
        /// through the player or team it names.
        /// </summary>
        private String[] _playerHierarchyIds;
        private String[] _teamHierarchyIds;

        public override bool ShowGameDataInTooltip => false;

        public EditWithTagPerspectivesMatrixBridge(ITagHierarchyRepository tagHierarchyRepository, ITagsInfoProvider tagsInfoProvider) 
            : base(tagHierarchyRepository, tagsInfoProvider)
        {
        }

        /// <summary>
        /// Only clips with at least one tag are kept; for example 10 clips, of which 3 have null or
        /// empty Tags, give a 7-item list. The list is changed in place by OnClipsAdded and
        /// OnClipsDeleted and set back to null by OnEventTagsChanged and FilterApplied. The getter
        /// itself takes no lock, so callers read it inside _anyDataOperationLock.
        /// </summary>
        protected List<EditorClip> TaggedClips 
        {
            get 
            {
                if (_taggedClips == null)
                    _taggedClips = GetDataItems().Where(c => c.Data.Tags != null && c.Data.Tags.Any()).Select(k => k.Data).ToList();

                return _taggedClips; 
            }
        }

        /// <summary>
        /// Runs at most one arrange task at a time, so arranges queued back to back run one after
        /// another instead of overlapping.
        /// </summary>
        readonly TaskScheduler _arrangeScheduler = new System.Threading.Tasks.Schedulers.LimitedConcurrencyLevelTaskScheduler(1);
        /// <summary>
        /// Taken by the arrange body and by every data-changing handler, so TaggedClips and the
        /// Timeline rows and columns are not changed by two of them at once.
        /// </summary>
        readonly object _anyDataOperationLock = new();

        public MatrixEditBasePerspective SelectedRowPerspective => _selectedRowPerspective;

        public MatrixEditBasePerspective SelectedColumnPerspective => _selectedColumnPerspective;

        /// <summary>
        /// Perspectives are compared by reference. Going from null to a perspective never arranges,
        /// so the first assignment stays silent. skipArrange lets a caller set both axes and
        /// arrange once.
        /// </summary>
        public void SetSelectedRowPerspective(MatrixEditBasePerspective perspective, bool skipArrange)
        {
            if (SelectedRowPerspective == perspective) return;

            var oldRowPerspective = SelectedRowPerspective;
            _selectedRowPerspective = perspective;

            if (oldRowPerspective != null && !skipArrange)
                Arrange(default, true);
        }

        /// <summary>
        /// Column counterpart of SetSelectedRowPerspective, with the same null and skipArrange
        /// rules.
        /// </summary>
        public void SetSelectedColumnPerspective(MatrixEditBasePerspective perspective, bool skipArrange)
        {
            if (SelectedColumnPerspective == perspective) return;

            var oldColumnPerspective = SelectedColumnPerspective;
            _selectedColumnPerspective = perspective;

            if (oldColumnPerspective != null && !skipArrange)
                Arrange(default, true);
        }

        /// <summary>
        /// The player and team hierarchy ids are taken once from the repository here. Later changes
        /// to the hierarchies are only picked up if Init runs again.
        /// </summary>
        public override async Task Init<T>(IEnumerable<CustomerClipRowBaseViewModel> clips, T timeline)
        {
            var hierarchies = TagHierarchyRepository.Get().ToList();
            _playerHierarchyIds = hierarchies.GetPlayerHierarchies().Select(h => h.Id).ToArray();
            _teamHierarchyIds = hierarchies.GetTeamHierarchies().Select(h => h.Id).ToArray();
            await base.Init(clips, timeline);
        }

        /// <summary>
        /// Rebuilds every row, column and cell from the two selected perspectives. The filter
        /// version is captured when the call is made, not when the task runs. For example, if an
        /// arrange captures 2 and FilterApplied raises the version to 3 before the task starts,
        /// that task returns at once and the arrange queued by the filter does the work.
        /// </summary>
        protected override Task DoArrange(CancellationToken cancellation = default, bool rebuild = true)
        {
            var filterVersion = Volatile.Read(ref _filterVersion);

            return Timeline.LoadingWhileAsync(() => Task.Factory.StartNew(() =>
            {
                // Stale check: the version moved while this task waited in the scheduler queue.
                if (filterVersion != Volatile.Read(ref _filterVersion)) return;

                lock (_anyDataOperationLock)
                {
                    // Both axes are needed to form cells; with either missing, the existing grid
                    // is left untouched.
                    if (SelectedColumnPerspective == null || SelectedRowPerspective == null) return;

                    var rowNodes = ((MatrixEditTagPerspective)SelectedRowPerspective).GetRowPerspectiveNodes(TaggedClips, true)
                        .ToList();
                    var columnNodes = ((MatrixEditTagPerspective)SelectedColumnPerspective).GetPerspectiveNodes(TaggedClips, true)
                        .ToList();

                    // With "Box Score" against "Players" in either order, nodes whose header is
                    // exactly "PPP" are dropped from both axes before any cell is built.
                    if (IsBoxScoreWithPlayersSelected())
                    {
                        rowNodes.RemoveAll(n => n.Header == "PPP");
                        columnNodes.RemoveAll(n => n.Header == "PPP");
                    }

                    // Rows are built in parallel, but AsOrdered keeps them in row-node order. A
                    // cancelled row yields null, and the check after the loop then discards the
                    // whole result.
                    var rows = rowNodes.AsParallel().AsOrdered().Select(rowNode =>
                    {
                        if (cancellation.IsCancellationRequested) return null;

                        // Tagged clips that match this row with at least one column. Each cell
                        // then scans only this subset instead of every tagged clip.
                        var filteredClips = GetItemsForRow(rowNode, columnNodes);

                        // The row total is a deferred function, so it is only computed when the
                        // tooltip asks for it.
                        var row = new MNodeRowViewModel(rowNode, rowNode.RowHeader, rowNode.Tooltip,
                            () => GetTotalTooltipClipsForPerspective(rowNode, columnNodes, out _));
                        // One cell per column, in column order. The cell's index in Incidents
                        // therefore equals its column's index in Timeline.Columns, which the
                        // removal paths rely on.
                        row.Incidents.AddRange(columnNodes.Select(columnNode =>
                            new MatrixCellViewModel<MatrixEditTagPerspectiveNode>(
                                GetNumberForCell(rowNode, columnNode, filteredClips),
                                rowNode, columnNode, $"{rowNode.Header}, {columnNode.Header}")));

                        return row;
                    }).ToList();

                    if (cancellation.IsCancellationRequested) return;

                    // Each column receives its position i among the freshly built columns.
                    var columns = columnNodes.AsParallel().AsOrdered().Select((columnNode, i) => new MNodeColumnViewModel(columnNode, Timeline, i,
                        columnNode.ColumnHeader,
                        () => GetTotalTooltipClipsForPerspective(columnNode, rowNodes, out _))).ToList();

                    // Transfer OrderByValuesDescriptor from old column to new column with the same title
                    // if row or column perspective has changed, and then the new column perspective is sorted by values.
                    var oldSortByValuesColumn =
                        Timeline.Columns.FirstOrDefault(c => c.OrderByValuesDescriptor != null);
                    if (oldSortByValuesColumn != null)
                    {
                        var matchingBySameTitleNewSortByValuesColumn =
                            columns.FirstOrDefault(c => c.Title == oldSortByValuesColumn.Title);
                        if (matchingBySameTitleNewSortByValuesColumn != null)
                            matchingBySameTitleNewSortByValuesColumn.OrderByValuesDescriptor =
                                oldSortByValuesColumn.OrderByValuesDescriptor;
                    }

                    ((MatrixEditTagPerspective)SelectedRowPerspective).OrderRows(rows, columns);
                    ((MatrixEditTagPerspective)SelectedColumnPerspective).OrderColumns(columns, rows);

                    // Cells are laid out only after OrderRows and OrderColumns, so the layout
                    // follows the final order.
                    foreach (var r in rows) r.ArrangeInLine();

                    // Last chance to cancel; past this point the Timeline collections are
                    // replaced.
                    if (cancellation.IsCancellationRequested) return;

                    // Rows are loaded before columns, each inside its own notification suspension,
                    // so each collection raises one batch instead of one change per item.
                    using (var suspenderRows = Timeline.Rows.SuspendNotifications())
                        Timeline.Rows.Load(rows);
                    using (var suspender = Timeline.Columns.SuspendNotifications())
                        Timeline.Columns.Load(columns);
                }
            }, default, TaskCreationOptions.PreferFairness, _arrangeScheduler));
        }

        /// <summary>
        /// When the row node counts in its own way, it does the counting even if the column node
        /// does too. When only the column does, the column counts and the row is the other node;
        /// when neither does, the plain clip count is used. A null filteredClips makes the cell
        /// lookup scan all items.
        /// </summary>
        private decimal? GetNumberForCell(MatrixEditTagPerspectiveNode rowNode, MatrixEditTagPerspectiveNode columnNode,
            IEnumerable<EditorClip> filteredClips)
        {
            var nodeWithCustomCounting = rowNode is IMatrixTagPerspectiveNodeWithCustomCounting
                ? (IMatrixTagPerspectiveNodeWithCustomCounting)rowNode
                : columnNode as IMatrixTagPerspectiveNodeWithCustomCounting;
            var otherNode = rowNode is IMatrixTagPerspectiveNodeWithCustomCounting
                ? columnNode
                : rowNode;

            return GetDisplayCount(nodeWithCustomCounting, otherNode,
                GetItemsForCell(rowNode, columnNode, filteredClips));
        }

        /// <summary>
        /// Titles are compared with exact, case-sensitive string equality; a null perspective gives
        /// a null title and never matches.
        /// </summary>
        private bool IsBoxScoreWithPlayersSelected()
        {
            var rowTitle = SelectedRowPerspective?.Title;
            var columnTitle = SelectedColumnPerspective?.Title;

            var playersSelectedBoxScore = rowTitle == "Box Score" &&
                                          columnTitle == "Players";
            var boxScoreSelectedPlayers = rowTitle == "Players" &&
                                          columnTitle == "Box Score";

            return playersSelectedBoxScore || boxScoreSelectedPlayers;
        }

        /// <summary>
        /// Totals one row or column node against the nodes on the opposite axis. The out array is
        /// filled before the custom-counting checks, so it is set even when the method returns
        /// null. A custom-counting node with DisplayClipsCountTooltip off returns null, which means
        /// no count is shown.
        /// </summary>
        private decimal? GetTotalTooltipClipsForPerspective(MatrixEditTagPerspectiveNode nodeToBeTotalled,
            IList<MatrixEditTagPerspectiveNode> nodesToTotal,
            out EditorClip[] clipsToBeTotalled)
        {
            // Total nodes on the opposite axis are left out so that they do not add to the sum a
            // second time.
            nodesToTotal = nodesToTotal.ExceptTotal().ToList();

            // Each tagged clip is taken at most once: a clip matching the node together with both
            // column A and column B still adds 1.
            clipsToBeTotalled = TaggedClips.Where(c =>
                nodesToTotal.Any(n => IsClipIncludedForNodes(c, nodeToBeTotalled, n))).ToArray();

            var nodeWithCustomCounting = nodeToBeTotalled as IMatrixTagPerspectiveNodeWithCustomCounting;
            if (nodeWithCustomCounting != null && !nodeWithCustomCounting.DisplayClipsCountTooltip)
                return null;

            if (nodeToBeTotalled is IMatrixTagPerspectiveNodeWithCustomCounting nodeToBeTotalledWithCustomCounting)
            {
                return GetTotalFromCutomCountTagPerspective(nodeToBeTotalled, nodesToTotal, clipsToBeTotalled,
                    nodeToBeTotalledWithCustomCounting);
            }

            // Without custom counting the total is the number of distinct clips matched above.
            return clipsToBeTotalled.Count();
        }

        /// <summary>
        /// For each clip, the tags counted against every opposite node are merged and passed
        /// through Distinct. The lists for all clips are then concatenated and passed to
        /// GetVisualCount. Duplicates are removed only within a clip, so two clips that both count
        /// the same tag contribute it twice.
        /// </summary>
        private decimal? GetTotalFromCutomCountTagPerspective(MatrixEditTagPerspectiveNode nodeToBeTotalled,
            IList<MatrixEditTagPerspectiveNode> nodesToTotal, EditorClip[] clipsToBeTotalled,
            IMatrixTagPerspectiveNodeWithCustomCounting nodeToBeTotalledWithCustomCounting)
        {
            var tagsToCountWithNodesToTotal = clipsToBeTotalled.SelectMany(clip => nodesToTotal
                .SelectMany(otherNode => GetCountedTagsForCell(clip.Tags, nodeToBeTotalled, otherNode)).Distinct());
            return nodeToBeTotalledWithCustomCounting.GetVisualCount(tagsToCountWithNodesToTotal);
        }

        /// <summary>
        /// With no custom-counting node the result is just the number of clips. Otherwise the
        /// counted tags of each clip, after Distinct, go to the node's GetVisualCount. The cast
        /// requires every custom-counting node to be a MatrixEditTagPerspectiveNode.
        /// </summary>
        private decimal? GetDisplayCount(
            IMatrixTagPerspectiveNodeWithCustomCounting nodeWithCustomCounting,
            MatrixEditTagPerspectiveNode otherNode,
            IEnumerable<EditorClip> customerClips)
        {
            if (nodeWithCustomCounting == null)
            {
                return customerClips.Count();
            }

            var countingNode = (MatrixEditTagPerspectiveNode)nodeWithCustomCounting;
            var tagsToCount = customerClips.SelectMany(clip =>
                GetCountedTagsForCell(clip.Tags, countingNode, otherNode).Distinct());
            return nodeWithCustomCounting.GetVisualCount(tagsToCount);
        }

        public override IEnumerable<CustomerClipState> GetDataItems(SortMode sortBy = SortMode.None) =>
            GetItems(sortBy).Select(c => c.GetModel());

        /// <summary>
        /// A ListProxy is copied with ToArraySynced first, so the result is a snapshot. Any other
        /// Clips collection is returned as is when unsorted. SortMode.Order always returns a new
        /// sorted array.
        /// </summary>
        public IEnumerable<CustomerClipRowBaseViewModel> GetItems(SortMode sortBy = SortMode.None)
        {
            var clips = Clips;
            if (Clips is ListProxy<CustomerClipRowBaseViewModel> proxy)
                clips = proxy.ToArraySynced();

            switch (sortBy)
            {
                case SortMode.Order:
                    return clips.OrderBy(c => c.Order).ToArray();
                default:
                    return clips;
            }
        }

        /// <summary>
        /// Scans every item, tagged or not; IsClipIncludedForNodes rejects clips whose Tags is
        /// null.
        /// </summary>
        private IEnumerable<CustomerClipRowBaseViewModel> GetItemsForCell(MatrixEditTagPerspectiveNode rowNode,
            MatrixEditTagPerspectiveNode columnNode)
        {
            return GetItems()
                .Where(c => IsClipIncludedForNodes(c.GetModel().Data, rowNode, columnNode));
        }

        /// <summary>
        /// A null filteredClips, as passed from UpdateStatsForTags, falls back to scanning all
        /// items instead of a pre-filtered set.
        /// </summary>
        private IEnumerable<EditorClip> GetItemsForCell(MatrixEditTagPerspectiveNode rowNode,
            MatrixEditTagPerspectiveNode columnNode, IEnumerable<EditorClip> filteredClips)
        {
            if (filteredClips == null)
                return GetItemsForCell(rowNode, columnNode).Select(c => c.GetModel().Data);

            return filteredClips
                .Where(c => IsClipIncludedForNodes(c, rowNode, columnNode));
        }

        /// <summary>
        /// Also called with a column node in the first argument and row nodes as the second. The
        /// first argument is then tested on the row side, including the total-row check.
        /// </summary>
        private EditorClip[] GetItemsForRow(MatrixEditTagPerspectiveNode rowNode,
            IEnumerable<MatrixEditTagPerspectiveNode> columnNodes)
        {
            return TaggedClips
                .Where(c => columnNodes.Any(n => IsClipIncludedForNodes(c, rowNode, n))).ToArray();
        }

        /// <summary>
        /// Rules apply in this order: null tags exclude the clip; a total row excludes columns
        /// marked IsIgnoredInTotalRow; custom counting decides on its own if either node has it.
        /// Otherwise the sport-tag match, the user-tag match on both nodes and the combined
        /// sport-and-user match are tried in turn, and any one of them includes the clip.
        /// </summary>
        private bool IsClipIncludedForNodes(EditorClip clip, MatrixEditTagPerspectiveNode rowNode,
            MatrixEditTagPerspectiveNode columnNode)
        {
            if (clip.Tags == null) return false;
            if (rowNode.IsTotalRow && columnNode.IsIgnoredInTotalRow) return false;

            var sportTags = clip.Tags.OfType<SportEventTag>().ToArray();
            var userTags = clip.Tags.Where(t => !(t is SportEventTag)).ToArray();

            // On the custom-counting path the three rules below are skipped; the clip counts when
            // at least one tag is counted for the cell. The row node has priority when both nodes
            // count in their own way.
            if (rowNode is IMatrixTagPerspectiveNodeWithCustomCounting ||
                columnNode is IMatrixTagPerspectiveNodeWithCustomCounting)
            {
                var nodeWithCustomCounting = rowNode is IMatrixTagPerspectiveNodeWithCustomCounting
                    ? rowNode
                    : columnNode;
                var otherNode = nodeWithCustomCounting == rowNode
                    ? columnNode
                    : rowNode;

                return GetCountedTagsForCell(clip.Tags, nodeWithCustomCounting, otherNode).Any();
            }

            if (IsClipIncludedBySportTags(sportTags, rowNode, columnNode)) return true;
            // User tags match when some user tag fits the row and some, possibly different, user
            // tag fits the column.
            if (userTags.Any(rowNode.IsTagIncludedInThisNode) && userTags.Any(columnNode.IsTagIncludedInThisNode))
                return true;

            if (IsClipIncludedByCombinedSportAndNonSportTags(sportTags, userTags, clip.Tags, rowNode, columnNode))
                return true;

            return false;
        }

        /// <summary>
        /// If either node sets MatchSingleSportTagPerClip, one sport tag must fit both nodes.
        /// Otherwise different tags may cover each side: a clip with S1 in the row and S2 in the
        /// column is included only in that case.
        /// </summary>
        private bool IsClipIncludedBySportTags(SportEventTag[] sportTags,
            MatrixEditTagPerspectiveNode rowNode, MatrixEditTagPerspectiveNode columnNode)
        {
            if (rowNode.MatchSingleSportTagPerClip || columnNode.MatchSingleSportTagPerClip)
            {
                return sportTags.Any(t =>
                    rowNode.IsTagIncludedInThisNode(t) && columnNode.IsTagIncludedInThisNode(t));
            }
            else
            {
                var matchesRow = sportTags.Any(t => rowNode.IsTagIncludedInThisNode(t));
                var matchesColumn = sportTags.Any(t => columnNode.IsTagIncludedInThisNode(t));
                return matchesRow && matchesColumn;
            }
        }

        /// <summary>
        /// A sport tag is counted when it is in the counting node and is tied to the other node in
        /// one of three ways. It may be in the other node itself, or another sport tag of the clip
        /// with the same player and team texts may be in it, or it may be linked through user tags.
        /// User tags are counted, all those in the counting node, only when the clip also has a
        /// user tag in the other node. The tags are materialised once because they are enumerated
        /// many times below.
        /// </summary>
        private IEnumerable<EventTag> GetCountedTagsForCell(IEnumerable<EventTag> clipTags,
            MatrixEditTagPerspectiveNode countingNode, MatrixEditTagPerspectiveNode otherNode)
        {
            var tags = clipTags.ToArray();
            var sportTags = tags.OfType<SportEventTag>().ToArray();
            var userTags = tags.Where(t => !(t is SportEventTag)).ToArray();

            var countedSportTags = sportTags.Where(t => countingNode.IsTagIncludedInThisNode(t) &&
                                                        (otherNode.IsTagIncludedInThisNode(t) ||
                                                            sportTags.Any(o =>
                                                                otherNode.IsTagIncludedInThisNode(o) &&
                                                                IsSameParticipant(o, t)) ||
                                                            IsSportTagLinkedByUserTags(t, userTags, tags, otherNode)));

            // Example: user tags U1 (counting node) and U2 (other node) give U1; with U2 missing
            // nothing from the user tags is counted.
            var countedUserTags = userTags.Any(countingNode.IsTagIncludedInThisNode) &&
                                  userTags.Any(otherNode.IsTagIncludedInThisNode)
                ? userTags.Where(countingNode.IsTagIncludedInThisNode)
                : [];

            return countedSportTags.Concat(countedUserTags);
        }

        /// <summary>
        /// Requires a user tag of the clip in the other node. GetNonSportTagsHasPlayerOrTeam then
        /// checks the clip's tags against this sport tag's player and team texts, using the stored
        /// hierarchy ids.
        /// </summary>
        private bool IsSportTagLinkedByUserTags(SportEventTag sportTag, EventTag[] userTags, IEnumerable<EventTag> clipTags,
            MatrixEditTagPerspectiveNode otherNode)
        {
            return userTags.Any(otherNode.IsTagIncludedInThisNode) && clipTags.GetNonSportTagsHasPlayerOrTeam(_playerHierarchyIds, sportTag.PlayerTagText, _teamHierarchyIds,
                sportTag.TeamTagText);
        }

        /// <summary>
        /// Both texts must be equal, so two tags with null player and null team texts count as the
        /// same participant.
        /// </summary>
        private static bool IsSameParticipant(SportEventTag first, SportEventTag second)
        {
            return first.PlayerTagText == second.PlayerTagText && first.TeamTagText == second.TeamTagText;
        }

        /// <summary>
        /// For each sport tag, the node it falls into decides which node the user tags must then
        /// match. If the tag is in both nodes, the column assignment runs second and wins, so the
        /// row is the one checked against user tags.
        /// </summary>
        private bool IsClipIncludedByCombinedSportAndNonSportTags(SportEventTag[] sportTags, EventTag[] userTags, IEnumerable<EventTag> clipTags,
            MatrixEditTagPerspectiveNode rowNode, MatrixEditTagPerspectiveNode columnNode)
        {
            // Without both kinds of tag no sport-to-user link can exist.
            if (sportTags.Length == 0 || userTags.Length == 0) return false;

            foreach (var sportTag in sportTags)
            {
                MatrixEditTagPerspectiveNode nodeToBeCheckedByUserTags = null;
                if (rowNode.IsTagIncludedInThisNode(sportTag)) nodeToBeCheckedByUserTags = columnNode;
                if (columnNode.IsTagIncludedInThisNode(sportTag)) nodeToBeCheckedByUserTags = rowNode;

                if (nodeToBeCheckedByUserTags != null && userTags.Any(ut => nodeToBeCheckedByUserTags.IsTagIncludedInThisNode(ut)) &&
                    clipTags.GetNonSportTagsHasPlayerOrTeam(_playerHierarchyIds, sportTag.PlayerTagText, _teamHierarchyIds,
                        sportTag.TeamTagText))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only enabled cells are used. Items come from the unfiltered per-cell lookup over all
        /// clips, and Distinct keeps a clip that appears in several selected cells once.
        /// </summary>
        public override IEnumerable<CustomerClipRowBaseViewModel> GetSelectedItems()
        {
            return Timeline.SelectedIncidents.OfType<MatrixCellViewModel<MatrixEditTagPerspectiveNode>>().Where(i => i.IsEnabled)
                .SelectMany(i => GetItemsForCell(i.Tags.Item1, i.Tags.Item2)).Distinct();
        }

        /// <summary>
        /// The activated incident is taken to be a matrix cell; its description and its clips,
        /// after Distinct, form the selection.
        /// </summary>
        protected override CustomerClipSelectionViewModel GetActivatedIncident()
        {
            var activated = Timeline.ActivatedIncident as MatrixCellViewModel<MatrixEditTagPerspectiveNode>;
            return new CustomerClipSelectionViewModel(activated.TagsDescription,
                GetItemsForCell(activated.Tags.Item1, activated.Tags.Item2).Distinct());
        }

        /// <summary>
        /// Only clips with tags matter. When the cache has not been built yet, nothing is appended,
        /// because the field is checked instead of the property; the next read of TaggedClips
        /// builds it.
        /// </summary>
        public override void OnClipsAdded(List<CustomerClipRowBaseViewModel> newItems, bool selectClipsRowIncidents = true)
        {
            var tagsTakenIntoAccount = newItems.Where(c => c.GetModel().Data.Tags?.Count > 0).ToList();
            if (tagsTakenIntoAccount.Count == 0) return;

            lock (_anyDataOperationLock)
            {
                if (_taggedClips != null)
                {
                    TaggedClips.AddRange(tagsTakenIntoAccount.Select(k => k.GetModel().Data));
                }

                // Every tag of the new clips is offered to the perspectives, which may add rows or
                // columns and then recount the affected cells.
                TryAddRowsAndColumnsOnTagsAdded(tagsTakenIntoAccount.SelectMany(k => k.GetModel().Data.Tags).ToList());
            }
        }

        /// <summary>
        /// Deleted clips are matched to cache entries by reference to their Data object. Reading
        /// TaggedClips here builds the cache first if it was null.
        /// </summary>
        public override void OnClipsDeleted(List<CustomerClipRowBaseViewModel> deletedClips)
        {
            var deletedClipsWithTags = deletedClips.Where(c => c.GetModel().Data.Tags?.Count > 0).ToList();
            if (deletedClipsWithTags.Count == 0) return;

            lock (_anyDataOperationLock)
            {
                // Removal from the cache comes before the row and column update, so recounts no
                // longer see the deleted clips.
                TaggedClips.RemoveAll(k => deletedClipsWithTags.Any(c => c.GetModel().Data == k));

                TryRemoveRowsAndColumnsOnTagsRemoved(deletedClipsWithTags.SelectMany(k => k.GetModel().Data.Tags)
                    .ToList());
            }
        }

        /// <summary>
        /// Only tags whose event belongs to a clip in this edit are handled; if none remain,
        /// nothing changes. The cache is dropped because clip tags changed. Actions other than
        /// Added or Removed only reset the cache.
        /// </summary>
        public override void OnEventTagsChanged(EventTagOperation changeData)
        {
            var tagsFromCurrentEditOnly = GetTagsFromCurrentEditOnly(changeData.Tags).ToArray();
            if (tagsFromCurrentEditOnly.Length == 0) return;

            lock (_anyDataOperationLock)
            {
                _taggedClips = null;
                if (changeData.Action == EventTagOperation.OperationState.Removed)
                {
                    TryRemoveRowsAndColumnsOnTagsRemoved(tagsFromCurrentEditOnly);
                }
                else if (changeData.Action == EventTagOperation.OperationState.Added)
                {
                    TryAddRowsAndColumnsOnTagsAdded(tagsFromCurrentEditOnly);
                }
            }
        }

        /// <summary>
        /// Base sorting runs first, then the existing row and column view models are reordered in
        /// place under the shared lock.
        /// </summary>
        public override void OnSortingChanged()
        {
            base.OnSortingChanged();
            lock (_anyDataOperationLock)
            {
                ReorderRowsAndColumns();
            }
        }

        /// <summary>
        /// Reorders without rebuilding, so existing rows, columns and cells keep their counts and
        /// selection state.
        /// </summary>
        private void ReorderRowsAndColumns()
        {
            var rows = Timeline.Rows.OfType<MNodeRowViewModel>().ToList();
            var columns = Timeline.Columns.OfType<MNodeColumnViewModel>().ToList();

            TryReorderRows(rows, columns);
            TryReorderColumns(columns, rows);
        }

        /// <summary>
        /// Only rows out of place are moved with Remove and Insert. Example: the timeline holds [A,
        /// B, C] and the order is [C, A, B]. At i=0, C sits at 2 and moves to 0, giving [C, A, B];
        /// A and B are then already in place, so one move suffices.
        /// </summary>
        private void TryReorderRows(List<MNodeRowViewModel> rows, List<MNodeColumnViewModel> columns)
        {
            if (SelectedRowPerspective == null) return;

            ((MatrixEditTagPerspective)SelectedRowPerspective).OrderRows(rows, columns);

            for (var i = 0; i < rows.Count; i++)
            {
                var row = rows[i];

                if (Timeline.Rows.IndexOf(row) == i) continue;

                Timeline.Rows.Remove(row);
                Timeline.Rows.Insert(i, row);
            }
        }

        /// <summary>
        /// Column counterpart of TryReorderRows. Moving a column does not reorder the cells inside
        /// rows; keeping them aligned is left to the ArrangeInLine calls that follow in the add and
        /// remove paths.
        /// </summary>
        private void TryReorderColumns(List<MNodeColumnViewModel> columns, List<MNodeRowViewModel> rows)
        {
            if (SelectedColumnPerspective == null) return;

            ((MatrixEditTagPerspective)SelectedColumnPerspective).OrderColumns(columns, rows);

            for (var i = 0; i < columns.Count; i++)
            {
                var column = columns[i];

                if (Timeline.Columns.IndexOf(column) == i) continue;

                Timeline.Columns.Remove(column);
                Timeline.Columns.Insert(i, column);
            }
        }

        /// <summary>
        /// Tags are grouped by event with GenericDataModelComparer, and a group is yielded only if
        /// some clip's EventRef equals its key under the same comparer. The iterator is lazy;
        /// OnEventTagsChanged materialises it before taking the lock.
        /// </summary>
        private IEnumerable<EventTag> GetTagsFromCurrentEditOnly(IEnumerable<EventTag> allTags)
        {
            var genericComparer = new GenericDataModelComparer();

            foreach (var tagsGroup in allTags.GroupBy(t => t.Event, genericComparer))
            {
                var entry = Clips.FirstOrDefault(c => genericComparer.Equals(c.EventRef, tagsGroup.Key));

                if (entry != null)
                {
                    foreach (var tag in tagsGroup)
                    {
                        yield return tag;
                    }
                }
            }
        }

        /// <summary>
        /// For each tag, the non-total rows and columns whose node includes it are found. Their
        /// cells, merged without duplicates, are recounted from all items when either axis node
        /// includes the tag. The tooltip totals of every row and column, totals included, are then
        /// rebound.
        /// </summary>
        private void UpdateStatsForTags(IEnumerable<EventTag> tags)
        {
            var allRows = Timeline.Rows.OfType<MNodeRowViewModel>().ToArray();
            var allColumns = Timeline.Columns.OfType<MNodeColumnViewModel>().ToArray();

            foreach (var tag in tags)
            {
                var rows = allRows.ExceptTotal().Where(r => r.Data.IsTagIncludedInThisNode(tag)).ToArray();
                var columns = allColumns.ExceptTotal().Where(c => c.Data.IsTagIncludedInThisNode(tag)).ToArray();

                foreach (var incident in rows.SelectMany(k => k.Incidents).Union(columns.SelectMany(k => k.Incidents)).Distinct().ToArray()
                           .OfType<MatrixCellViewModel<MatrixEditTagPerspectiveNode>>())
                {
                    if (incident.Tags.Item1.IsTagIncludedInThisNode(tag) || incident.Tags.Item2.IsTagIncludedInThisNode(tag))
                    {
                        incident.Count = GetNumberForCell(incident.Tags.Item1, incident.Tags.Item2, null);
                    }
                }
            }

            TryUpdateStatsForRows(allRows);
            TryUpdateStatsForColumns(allColumns);
        }

        /// <summary>
        /// Needs the column perspective. Column nodes are fetched once with false as the second
        /// argument, and every row's tooltip function is replaced to total against that list.
        /// </summary>
        private void TryUpdateStatsForRows(MNodeRowViewModel[] allRows)
        {
            if (SelectedColumnPerspective == null) return;
            var columnNodes = ((MatrixEditTagPerspective)SelectedColumnPerspective).GetPerspectiveNodes(TaggedClips, false).ToList();
            foreach (var row in allRows)
            {
                row.SetClipsCountFunc(() => GetTotalTooltipClipsForPerspective(row.Data, columnNodes, out _));
            }
        }

        /// <summary>
        /// Row-node counterpart of TryUpdateStatsForRows, rebinding each column's tooltip total
        /// against a freshly fetched row-node list.
        /// </summary>
        private void TryUpdateStatsForColumns(MNodeColumnViewModel[] allColumns)
        {
            if (SelectedRowPerspective == null) return;
            var rowNodes = ((MatrixEditTagPerspective)SelectedRowPerspective).GetRowPerspectiveNodes(TaggedClips, false).ToList();
            foreach (var column in allColumns)
            {
                column.SetClipsCountFunc(() => GetTotalTooltipClipsForPerspective(column.Data, rowNodes, out _));
            }
        }

        /// <summary>
        /// Either falls back to a full Arrange and returns at once, or applies each tag to both
        /// axes. In the second case it then reorders, lays out every row and recounts the touched
        /// cells. Runs inside the shared lock.
        /// </summary>
        private void TryAddRowsAndColumnsOnTagsAdded(ICollection<EventTag> addedTags)
        {
            if (ShouldRebuildRowsForUserTagCategoryRows(addedTags))
            {
                Arrange(default, true);
                return;
            }

            foreach (var addedTag in addedTags)
            {
                TryAddRowAndColumnOnTagAdded(addedTag);
            }

            ReorderRowsAndColumns();
            Timeline.Rows.ForEach(r => r.ArrangeInLine());
            UpdateStatsForTags(addedTags);
        }

        /// <summary>
        /// Mirror of the add path: full Arrange for category tags under the "Other" row
        /// perspective, otherwise per-tag removal, reorder, layout and recount.
        /// </summary>
        private void TryRemoveRowsAndColumnsOnTagsRemoved(ICollection<EventTag> removedTags)
        {
            if (ShouldRebuildRowsForUserTagCategoryRows(removedTags))
            {
                Arrange(default, true);
                return;
            }

            foreach (var removedTag in removedTags)
            {
                TryRemoveRowAndColumnOnTagDeleted(removedTag);
            }

            ReorderRowsAndColumns();
            Timeline.Rows.ForEach(r => r.ArrangeInLine());
            UpdateStatsForTags(removedTags);
        }

        /// <summary>
        /// The <see cref="MatrixEditRowInUserTagCategoryPerspective"/> doesn't add dynamically if we just check
        /// <see cref="MatrixEditTagPerspective.TryGetNodeToAddOnTagAdded"/> or <see cref="MatrixEditTagPerspective.TryGetNodeToDeleteOnTagDeleted"/>
        /// because only the "Other" category node knows if a category should be added/removed from the perspective
        /// </summary>
        private bool ShouldRebuildRowsForUserTagCategoryRows(IEnumerable<EventTag> tags)
        {
            // A rebuild is needed only under the row perspective titled OtherKey, and only for a
            // user tag whose text parses as a category and a name.
            if (SelectedRowPerspective?.Title == TaggingCanvasHierarchyUpdater.OtherKey)
            {
                return tags.Any(tag => tag.IsUserTag && UserTagPrefixedName.TryGetCategoryAndName(tag.Text, out _, out _));
            }

            return false;
        }

        /// <summary>
        /// Totals are left out of the node lists handed to the perspectives. The column step walks
        /// Timeline.Rows live, so a row added by the row step also gets a cell for a new column.
        /// </summary>
        private void TryAddRowAndColumnOnTagAdded(EventTag addedTag)
        {
            var allRows = Timeline.Rows.OfType<MNodeRowViewModel>().ExceptTotal().ToList();
            var allColumns = Timeline.Columns.OfType<MNodeColumnViewModel>().ExceptTotal().ToList();

            TryAddRowOnTagAdded(addedTag, allRows);
            TryAddColumnOnTagAdded(addedTag, allColumns);
        }

        /// <summary>
        /// The perspective decides whether the tag needs a new row node. The row gets one cell for
        /// every current column, total columns included, and is appended at the end;
        /// ReorderRowsAndColumns later moves it into place.
        /// </summary>
        private void TryAddRowOnTagAdded(EventTag addedTag, List<MNodeRowViewModel> allRows)
        {
            if (SelectedRowPerspective == null) return;

            var rowNodeToAdd = ((MatrixEditTagPerspective)SelectedRowPerspective).TryGetNodeToAddOnTagAdded(addedTag, TaggedClips,
                allRows.Select(k => k.Data));
            if (rowNodeToAdd != null)
            {
                var columns = Timeline.Columns.OfType<MNodeColumnViewModel>().Select(k => k.Data)
                    .ToList();
                var filteredClips = GetItemsForRow(rowNodeToAdd, columns);

                var row = new MNodeRowViewModel(rowNodeToAdd, rowNodeToAdd.RowHeader, rowNodeToAdd.Tooltip,
                    () => GetTotalTooltipClipsForPerspective(rowNodeToAdd, columns, out _));
                row.Incidents.AddRange(columns.Select(columnNode => new MatrixCellViewModel<MatrixEditTagPerspectiveNode>(
                    GetNumberForCell(rowNodeToAdd, columnNode, filteredClips),
                    rowNodeToAdd, columnNode, $"{rowNodeToAdd.Header}, {columnNode.Header}")));

                Timeline.Rows.Add(row);
                row.ArrangeInLine();
            }
        }

        /// <summary>
        /// The new column is appended with index equal to the current column count. Each row gets
        /// its cell appended, which keeps each row's Incidents aligned with Timeline.Columns. The
        /// pre-filtered clips are found by passing the column node in the row position of
        /// GetItemsForRow.
        /// </summary>
        private void TryAddColumnOnTagAdded(EventTag addedTag, List<MNodeColumnViewModel> allColumns)
        {
            if (SelectedColumnPerspective == null) return;

            var columnNodeToAdd = ((MatrixEditTagPerspective)SelectedColumnPerspective).TryGetNodeToAddOnTagAdded(addedTag, TaggedClips,
                allColumns.Select(k => k.Data));
            if (columnNodeToAdd != null)
            {
                var filteredClips = GetItemsForRow(columnNodeToAdd, Timeline.Rows.OfType<MNodeRowViewModel>()
                    .Select(k => k.Data));

                var column = new MNodeColumnViewModel(columnNodeToAdd, Timeline, Timeline.Columns.Count,
                    columnNodeToAdd.ColumnHeader,
                    () => GetTotalTooltipClipsForPerspective(columnNodeToAdd,
                        Timeline.Rows.OfType<MNodeRowViewModel>().Select(k => k.Data).ToList(), out _));

                Timeline.Columns.Add(column);
                foreach (var r in Timeline.Rows.OfType<MNodeRowViewModel>())
                {
                    r.Incidents.Add(new MatrixCellViewModel<MatrixEditTagPerspectiveNode>(
                        GetNumberForCell(r.Data, column.Data, filteredClips), r.Data, column.Data,
                        $"{r.Data.Header}, {column.Data.Header}"));
                    r.ArrangeInLine();
                }
            }
        }

        /// <summary>
        /// Lists without totals are taken once and shared by the row and column removal steps.
        /// </summary>
        private void TryRemoveRowAndColumnOnTagDeleted(EventTag deletedTag)
        {
            var allRows = Timeline.Rows.OfType<MNodeRowViewModel>().ExceptTotal().ToList();
            var allColumns = Timeline.Columns.OfType<MNodeColumnViewModel>().ExceptTotal().ToList();

            TryRemoveRowOnTagDeleted(deletedTag, allRows, allColumns);
            TryRemoveColumnOnTagDeleted(deletedTag, allColumns, allRows);
        }

        /// <summary>
        /// Reads the removed row's cells by column index, relying on cell and column alignment.
        /// Columns where that row had a count above zero get their tooltip total rebound; a null
        /// count is not above zero. The row is removed after that.
        /// </summary>
        private void TryRemoveRowOnTagDeleted(EventTag deletedTag, List<MNodeRowViewModel> allRows,
            List<MNodeColumnViewModel> allColumns)
        {
            if (SelectedRowPerspective == null) return;

            var rowNodeToDelete = ((MatrixEditTagPerspective)SelectedRowPerspective).TryGetNodeToDeleteOnTagDeleted(deletedTag,
                TaggedClips, allRows.Select(k => k.Data));
            if (rowNodeToDelete != null)
            {
                var row = allRows.FirstOrDefault(k => k.Data == rowNodeToDelete);

                foreach (var column in allColumns)
                {
                    var count = ((MatrixCellViewModel<MatrixEditTagPerspectiveNode>)row.Incidents[
                        Timeline.Columns.IndexOf(column)]).Count;
                    if (count > 0)
                    {
                        var nodes = allRows.Select(k => k.Data).ToList();
                        column.SetClipsCountFunc(() =>
                            GetTotalTooltipClipsForPerspective(column.Data, nodes, out _));
                    }
                }

                Timeline.Rows.Remove(row);
            }
        }

        /// <summary>
        /// Each row's tooltip total is rebound where the removed column held a count above zero.
        /// The cell at the column's index is then removed from every row before the column itself,
        /// keeping the remaining cells aligned with the columns.
        /// </summary>
        private void TryRemoveColumnOnTagDeleted(EventTag deletedTag, List<MNodeColumnViewModel> allColumns,
            List<MNodeRowViewModel> allRows)
        {
            if (SelectedColumnPerspective == null) return;

            var columnNodeToDelete = ((MatrixEditTagPerspective)SelectedColumnPerspective).TryGetNodeToDeleteOnTagDeleted(
                deletedTag,
                TaggedClips, allColumns.Select(k => k.Data));
            if (columnNodeToDelete != null)
            {
                var column = allColumns.FirstOrDefault(k => k.Data == columnNodeToDelete);
                var columnIndex = Timeline.Columns.IndexOf(column);

                foreach (var row in Timeline.Rows.OfType<MNodeRowViewModel>().ToList())
                {
                    var count = ((MatrixCellViewModel<MatrixEditTagPerspectiveNode>)row.Incidents[
                        columnIndex]).Count;
                    if (count > 0)
                    {
                        var nodes = allColumns.Select(k => k.Data).ToList();
                        row.SetClipsCountFunc(() =>
                            GetTotalTooltipClipsForPerspective(row.Data, nodes, out _));
                    }

                    row.Incidents.RemoveAt(columnIndex);
                    row.ArrangeInLine();
                }

                Timeline.Columns.Remove(column);
            }
        }
        
        /// <summary>
        /// Clip-to-incident lookups and next or previous navigation have no meaning in the matrix,
        /// so these return null.
        /// </summary>
        public override CustomerClipSelectionViewModel GetItem(TimelineItemViewModel incident) => null;
        
        public override IncidentViewModel GetIncidentForItem(CustomerClipRowBaseViewModel clip) => null;

        protected override CustomerClipSelectionViewModel GetAtNextIncident(CustomerClipSelectionViewModel clip) => null;
        protected override CustomerClipSelectionViewModel GetAtPrevIncident(CustomerClipSelectionViewModel clip) => null;

        /// <summary>
        /// Clears the cache under the lock, then raises the filter version, so any arrange queued
        /// before this call skips its work. The arrange queued here then rebuilds from the filtered
        /// clips.
        /// </summary>
        public override void FilterApplied(AppliedTimelineFilters filters)
        {
            lock (_anyDataOperationLock)
            {
                _taggedClips = null;
            }

            Interlocked.Increment(ref _filterVersion);

            Arrange(default, true);
        }
    }
}
