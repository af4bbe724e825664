/*
 * Collapses multi-line root rows whose sub-rows all lead to the same single play type or the same
 * single player. Each root is first checked by HasSingleChildPlayType and may be replaced by its
 * only play-type child through RowUtils.UpdateRowIfSingleChildPlayType. The result is then given
 * its player by RowUtils.SetPlayerIfSingle when HasSingleChildPlayer agrees. The per-item helpers
 * return the single id they found, and the group checks fail once two different ids appear.
 */
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.ViewModels.DataPanel;

public static class MultiRowUtils
{
    public static void UpdateRootRowsIfSingleChildGroup(IList<TagReportMultiLineViewModel> rootRows)
    {
        // Partial rows are skipped. The ToArray snapshot lets the loop write replacements into
        // rootRows by index without enumerating the list it modifies.
        foreach (TagReportMultiLineViewModel? item in rootRows.Where(r => !r.IsPartial).ToArray())
        {
            IReportRow row = item;
            if (HasSingleChildPlayType(item))
            {
                RowUtils.UpdateRowIfSingleChildPlayType(ref row);
            }

            // If the row was promoted above, this cast requires the promoted child to be a
            // TagReportMultiLineViewModel as well.
            if (HasSingleChildPlayer((TagReportMultiLineViewModel)row))
            {
                RowUtils.SetPlayerIfSingle(row.Children, row);
            }

            int idx = rootRows.IndexOf(item);
            rootRows[idx] = (TagReportMultiLineViewModel)row;
        }
    }

    private static bool HasSingleChildPlayType(TagReportMultiLineViewModel rootRow)
    {
        HashSet<string> plays = new();
        // Only top-level rows are accepted; a parent on the root or on any of its items throws
        // ArgumentException.
        if (rootRow.ParentRow != null || rootRow.Items.Any(r => r.ParentRow != null))
        {
            throw new ArgumentException("Not all rows are root.");
        }

        foreach (IReportRow? reportRow in rootRow.Items)
        {
            if (!HasSingleChildPlayType(reportRow, out PossessionReportId? reportId))
            {
                return false;
            }
            else if (reportId != null)
            {
                // The five play slots form the comparison key, for example "4,2,-1,-1,-1"; a
                // second distinct key among the items makes the group fail.
                string? playString = reportId != null
                                        ? string.Join(",", reportId.Plays0, reportId.Plays1, reportId.Plays2, reportId.Plays3, reportId.Plays4)
                                        : null;
                plays.Add(playString);
            }

            if (plays.Count > 1)
            {
                return false;
            }
        }

        return true;
    }

    //for big rows grouping data built from a summary data, only a single row can be a parent for a single child.
    private static bool HasSingleChildPlayer(TagReportMultiLineViewModel rootRow)
    {
        HashSet<uint> players = new();
        foreach (IReportRow item in rootRow.Items)
        {
            if (!HasSingleChildPlayer(item, out uint? playerId))
            {
                return false;
            }
            else if (playerId != null)
            {
                players.Add(playerId.Value);
            }

            if (players.Count > 1)
            {
                return false;
            }
        }

        return true;
    }

    private static bool HasSingleChildPlayType(IReportRow tagReportViewModel, out PossessionReportId? reportId)
    {
        IReportRow[] reportRows = RowUtils.GetCollapsedPlayerPlayTypeChildren(tagReportViewModel.Children, tagReportViewModel);
        // An item with no play-type children counts as single with no id, so it neither fails the
        // check nor adds a key.
        if (reportRows.Length == 0)
        {
            reportId = null;
            return true;
        }
        else if (reportRows.Length == 1)
        {
            reportId = reportRows.First().ReportId;
            return true;
        }
        else
        {
            reportId = null;
            return false;
        }
    }

    private static bool HasSingleChildPlayer(IReportRow row, out uint? playerId)
    {
        playerId = null;
        IEnumerable<IReportRow>? children = row.Children;
        if (!children.Any())
        {
            playerId = null;
            return true;
        }
        else if (!row.HasMultiplePlayers)
        {
            // A row with a single player answers with its own model's player id without looking at
            // its children.
            playerId = row.Model.PlayerId;
            return true;
        }
        else
        {
            IReportRow[] playRows = RowUtils.GetCollapsedPlayTypePlayerChildren(children, row);
            if (playRows.Length == 1)
            {
                playerId = playRows.First().PlayerId;
                return true;
            }

            return false;
        }
    }
}
