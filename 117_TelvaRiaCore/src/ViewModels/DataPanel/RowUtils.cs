/*
 * Navigates and reshapes the report row hierarchy along two axes: players, and play-type levels
 * encoded in each row's Plays array, where -1 marks an unfilled slot. The Get*Children helpers
 * pick a row's children from a flat set by player id, level and play slots, and GetPlayChildren
 * locates the next filled slot. UpdateRowIfSingleChildPlayType promotes a lone play-type child
 * into its parent's place. SetPlayerIfSingle writes a lone player onto a multi-player row.
 */
using Pelberia;
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.DataPanel;

public static class RowUtils
{
    //we are going to update the player as soon as only one is kept after the grouping  
    public static void SetPlayerIfSingle(this IEnumerable<IReportRow> allRows, IReportRow row)
    {
        // Only multi-player rows are changed. When exactly one other-player row shares the play
        // type, the model switches to that player.
        if (!row.HasMultiplePlayers)
        {
            return;
        }

        IReportRow[] childRow = GetCollapsedPlayTypePlayerChildren(allRows, row);
        if (childRow.Length == 1)
        {
            row.Model.HasMultiplePlayers = false;
            row.Model.Player = childRow.First().Player;
        }
    }

    public static void UpdateRowIfSingleChildPlayType(ref IReportRow tagReportViewModel)
    {
        IReportRow[] childRow = GetCollapsedPlayerPlayTypeChildren(tagReportViewModel.Children, tagReportViewModel);
        if (childRow.Length != 1)
        {
            tagReportViewModel.HasPlayTypeChildren = childRow.Any();
        }
        else
        {
            //we are going to replace parent row with the current child update the parent itself  
            bool supportsLeaderboardsNavigation = tagReportViewModel.SupportsLeaderboardsNavigation;

            // The original children and the leaderboard flag must be read before the ref parameter
            // is reassigned to the child; after that they would come from the promoted row.
            IEnumerable<IReportRow>? rootChilden = tagReportViewModel.Children;
            tagReportViewModel = childRow.First();

            TagReport? tagReportModel = tagReportViewModel.Model;
            tagReportViewModel.ClearParentRowAndSetLeaderboardSupport(supportsLeaderboardsNavigation);

            IReportRow parent = tagReportViewModel;
            // The promoted row is excluded by Model reference, and the remaining rows are
            // reparented to it and become its children. HasPlayTypeChildren is then recomputed
            // against the new row.
            IReportRow[] childChildren = rootChilden.Where(r => !ReferenceEquals(r.Model, tagReportModel)).ToArray();
            childChildren.DoNow(row => row.UpdateParentRow(parent));

            tagReportViewModel.Children = childChildren;
            tagReportViewModel.HasPlayTypeChildren = GetCollapsedPlayerPlayTypeChildren(tagReportViewModel.Children, tagReportViewModel).Any();
        }
    }

    public static void UpdateRootRowsIfSingleChildGroup(IList<IReportRow> rootRows)
    {
        foreach (IReportRow? item in rootRows.Where(r => !r.IsPartial).ToArray())
        {
            IReportRow row = item;
            UpdateRowIfSingleChildPlayType(ref row);
            SetPlayerIfSingle(row.Children, row);

            rootRows[rootRows.IndexOf(item)] = row;
        }
    }

    public static IReportRow[] GetCollapsedPlayTypePlayerChildren(this IEnumerable<IReportRow> allRows, IReportRow row)
    {
        // Selects rows with the same play type and level but a different player, busiest first,
        // with ties broken by player name.
        return allRows
               .Where(item => item.PlayerId != row.PlayerId && row.PlayTypeEquals(item.Plays) &&
                              item.PlayTypeLevel == row.PlayTypeLevel)
               .OrderByDescending(item => item.Model.Possessions)
               .ThenBy(item => item.Player)
               .ToArray();
    }

    public static IReportRow[] GetExpandedPlayTypePlayerChildren(this IEnumerable<IReportRow> allRows, IReportRow row)
    {
        return GetExpandedPlayerPlayTypeChildren(allRows, row);
    }

    public static IReportRow[] GetExpandedPlayerPlayTypeChildren(this IEnumerable<IReportRow> allRows, IReportRow row)
    {
        // Selects rows of other players one level below this row, ordered by player, and lets
        // GetPlayChildren narrow them to the next play slot.
        int childrenLevel = row.PlayTypeLevel + 1;
        return GetPlayChildren(allRows.Where(item =>
                                                 item.PlayerId != row.PlayerId && item.PlayTypeLevel == childrenLevel)
                                      .OrderBy(item => item.Player), row.Plays);
    }

    public static IReportRow[] GetCollapsedPlayerPlayTypeChildren(this IEnumerable<IReportRow> allRows, IReportRow row)
    {
        // Selects rows of the same player one level deeper, busiest first; GetPlayChildren keeps
        // this order.
        int childrenLevel = row.PlayTypeLevel + 1;
        return GetPlayChildren(
            allRows.Where(item => item.PlayerId == row.PlayerId && item.PlayTypeLevel == childrenLevel)
                   .OrderByDescending(item => item.Model.Possessions), row.Plays);
    }

    //this method is used only in single-game expanded reports  
    public static int GetStartPlayTypeLevel(IReportRow row)
    {
        // Follows ParentRow links recursively to the top row and returns that row's level.
        return GetRootRow(row).PlayTypeLevel;

        IReportRow GetRootRow(IReportRow reportRow)
        {
            if (reportRow.ParentRow == null)
            {
                return reportRow;
            }

            return GetRootRow(reportRow.ParentRow);
        }
    }

    private static IReportRow[] GetPlayChildren(IEnumerable<IReportRow> rows, int[] parentRowPlaysArray)
    {
        // The parent's first -1 slot is where its children differ, so a parent with no -1 slot has
        // no play-type children.
        for (int i = 0; i < parentRowPlaysArray.Length; i++)
        {
            if (parentRowPlaysArray[i] == -1)
            {
                return GetPlayChildren(rows, parentRowPlaysArray, i);
            }
        }

        return Array.Empty<IReportRow>();
    }

    private static IReportRow[] GetPlayChildren(IEnumerable<IReportRow> rows, int[] parentRowPlays, int playIndex)
    {
        int zeroPlayIndex = playIndex + 1;
        // Tries the narrowest match first. For parent plays [5,-1,-1,-1,-1], the first pass wants
        // [5,x,-1,-1,-1] with x at least 0. Only if none exist does the next pass also accept rows
        // with the third slot filled, and so on up to the array length.
        while (zeroPlayIndex <= parentRowPlays.Length)
        {
            IReportRow[] @group = rows.Where(row => MatchLevel(row, parentRowPlays, playIndex, zeroPlayIndex)).ToArray();

            if (@group.Length != 0)
            {
                return @group;
            }

            zeroPlayIndex += 1;
        }

        return Array.Empty<IReportRow>();
    }

    private static bool MatchLevel(IReportRow row, int[] parentRowPlays, int playIndex, int startZeroIndex)
    {
        // A match must fill the parent's first empty slot with a non-negative value, repeat every
        // earlier slot, and keep -1 in every slot from startZeroIndex on; slots in between are not
        // checked.
        if (row.Plays[playIndex] == parentRowPlays[playIndex] || row.Plays[playIndex] < 0)
        {
            return false;
        }

        for (int i = 0; i < playIndex; i++)
        {
            if (row.Plays[i] != parentRowPlays[i] || row.Plays[playIndex] < 0)
            {
                return false;
            }
        }

        for (int i = startZeroIndex; i < row.Plays.Length; i++)
        {
            if (row.Plays[i] != -1)
            {
                return false;
            }
        }

        return true;
    }
}
