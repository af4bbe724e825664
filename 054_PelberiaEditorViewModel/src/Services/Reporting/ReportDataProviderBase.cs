/*
 * Builds printable statistics reports for one or more edits. GetReport picks a title and gathers
 * each edit's clips and tags through GetClipsAndTagsFromEditData. It turns them into ReportStats
 * with the abstract GetReportStats and splits each team's stats into tables with
 * ConvertReportStatsToTableData. The table lists then go to the abstract CreateReportGenerator.
 * Composite mode merges every edit into one stats set; otherwise each edit gets its own entry.
 * Subclasses can cap the number of stat columns per table and adjust header cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client;
using Pelberia.Client.Reporting;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Data;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Model;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Services.Reporting
{
    public abstract class ReportDataProviderBase
    {
        private readonly IDataProvider _dataProvider;
        private readonly ISportsContentAdapterFactory _sportsContentAdapterFactory;

        protected ReportDataProviderBase(IDataProvider dataProvider, ISportsContentAdapterFactory sportsContentAdapterFactory)
        {
            _dataProvider = dataProvider;
            _sportsContentAdapterFactory = sportsContentAdapterFactory;
        }

        public abstract ReportStats GetReportStats(string sportId,
            Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags);

        /// <summary>
        /// With int.MaxValue, any team with at least one stat gets a single table: for example,
        /// ceil(12 / int.MaxValue) is 1.
        /// </summary>
        protected virtual int GetMaxNumberOfStatColumns(PaperLayout paperLayout)
        {
            return int.MaxValue;
        }

        public async Task<ReportGeneratorBase> GetReport(PrintEditEventArgs printArgs, bool useSelectionOnly,
            bool isComposite, string customTitle, PaperLayout paperLayout)
        {
            // A non-null customTitle is used as both title and file name; only null falls back to
            // a derived name.
            string fileName = customTitle;
            int maxNumberOfStatColumns = GetMaxNumberOfStatColumns(paperLayout);

            if (customTitle == null)
            {
                // Requires at least one edit, since First() is called. Three edits whose first is
                // a CustomEdit give "3 Edits"; otherwise "3 Timelines".
                if (printArgs.Edits.Count() == 1)
                {
                    fileName = GetPrintTitle(printArgs.Edits.First().Edit);
                }
                else
                {
                    fileName = $"{printArgs.Edits.Count()} {(printArgs.Edits.First().Edit.EditType == EditType.CustomEdit ? "Edits" : "Timelines")}";
                }
            }

            if (isComposite)
            {
                // Clips from every edit are merged into one dictionary, so the same clip state
                // appearing in two edits makes Add throw.
                var clipAndTheirTags = new Dictionary<CustomerClipState, EventTag[]>();
                // The sport is taken from the first edit only.
                string sportId = printArgs.Edits.First().Edit.Sport?.Id;
                foreach (PrintEditData editData in printArgs.Edits)
                {
                    var tempDictionary = await GetClipsAndTagsFromEditData(editData, useSelectionOnly);
                    foreach (var eventTag in tempDictionary)
                    {
                        clipAndTheirTags.Add(eventTag.Key, eventTag.Value);
                    }
                }
                // Keys are re-mapped to each clip state's Data; ToDictionary throws if two states
                // share the same Data.
                ReportStats stats = GetReportStats(sportId, clipAndTheirTags.ToDictionary(c => c.Key.Data, c => c.Value));
                // One entry titled with fileName. Passing null for teamsOrder keeps the teams'
                // existing TeamOrder values.
                var sequentialEditsReportData =
                    new List<(string EditTitle , TableData[] Stats)>()
                    {
                        (
                            EditTitle: fileName,
                            Stats: ConvertReportStatsToTableData(null, stats, maxNumberOfStatColumns, paperLayout))
                    };

                // fileName serves as title, file name and upper-left header, and the footer lists
                // every edit's title.
                return CreateReportGenerator(sequentialEditsReportData, fileName, fileName,
                    printArgs.Edits.Select(e => GetPrintTitle(e.Edit)).ToArray(), fileName, paperLayout);
            }
            else
            {
                // One entry per edit, in the order of Edits, each using that edit's own
                // TeamsOrder; no footer or header is passed.
                var sequentialEditsReportData =
                    new List<(string EditTitle, TableData[] Stats)>();
                foreach (PrintEditData editData in printArgs.Edits)
                {
                    var clipAndTheirTags = await GetClipsAndTagsFromEditData(editData, useSelectionOnly);
                    ReportStats stats =
                        GetReportStats(editData.Edit.Sport?.Id, clipAndTheirTags.ToDictionary(c => c.Key.Data, c => c.Value));
                    sequentialEditsReportData.Add(
                        new(GetPrintTitle(editData.Edit),
                            ConvertReportStatsToTableData(editData.TeamsOrder, stats, maxNumberOfStatColumns, paperLayout)
                        ));
                }

                return CreateReportGenerator(sequentialEditsReportData, fileName, fileName, null, null, paperLayout);
            }
        }

        protected abstract ReportGeneratorBase CreateReportGenerator(
            List<(string EditTitle, TableData[] Stats)> editStats,
            string title,
            string fileName,
            string[] reportFooter,
            string upperLeftHeader,
            PaperLayout paperLayout);

        /// <summary>
        /// Produces one or more tables per team. Cells are indexed [column, row]: column 0 holds
        /// row headers and row 0 holds column headers. Players follow in rows 1 to P, then an
        /// optional team-only row, then the total row.
        /// </summary>
        protected TableData[] ConvertReportStatsToTableData(string[] teamsOrder, ReportStats stats,
            int maxNumberOfStatColumns, PaperLayout paperLayout)
        {
            var result = new List<TableData>();
            // Teams named in teamsOrder get their index there; any other team gets int.MaxValue,
            // so it sorts after them and then by name.
            if (teamsOrder != null)
            {
                foreach (var teamStats in stats.Teams)
                {
                    if (teamsOrder.Contains(teamStats.TeamName))
                    {
                        teamStats.TeamOrder = teamsOrder.IndexOf(teamStats.TeamName);
                    }
                    else
                    {
                        teamStats.TeamOrder = int.MaxValue;
                    }
                }
            }
            foreach (var teamStats in stats.Teams.OrderBy(t => t.TeamOrder)
                .ThenBy(t => t.TeamName))
            {
                // A team with no total stats produces no table.
                if (teamStats.TotalStats.Stats.Length == 0)
                    continue;

                decimal statWidth = teamStats.TotalStats.Stats.Length;
                // Example: 17 stats with a cap of 8 gives ceil(17/8) = 3 tables and
                // colsPerCategory = ceil(17/3) = 6. The last table gets 17 - 2*6 = 5, so the
                // widths are 6, 6 and 5.
                decimal numberOfCategories =
                    Math.Ceiling(statWidth / maxNumberOfStatColumns);

                int colsPerCategory = numberOfCategories == 1 ? (int)statWidth : (int)Math.Ceiling(statWidth / numberOfCategories);

                for (int i = 0; i < numberOfCategories; i++)
                {
                    var tableData = new TableData();
                    // When a team-only row exists, it takes the row below the players and pushes
                    // the total row down by one.
                    int totalStatRowIndexInclude = teamStats.TeamOnlyStats != null ? 1 : 0;
                    int statCountPerTable = colsPerCategory;
                    if (numberOfCategories > 1 &&
                        i == numberOfCategories - 1 && statWidth % numberOfCategories != 0)
                    {
                        statCountPerTable = (int)(statWidth - (i * colsPerCategory));
                    }

                    // Width is the row-header column plus this chunk's stats. Height is the header
                    // row plus players, the total row and the optional team-only row.
                    tableData.Cells =
                        new TableDataCell[
                            1 + statCountPerTable,
                            teamStats.PlayerStats.Length + 2 + totalStatRowIndexInclude];
                    // Takes statCountPerTable + 1 headers starting at i * colsPerCategory and
                    // writes them into row 0 from column 0.
                    var headerArray = teamStats.Headers.Skip(i * colsPerCategory).Take(statCountPerTable + 1)
                        .ToArray();
                    AdjustHeaders(headerArray, paperLayout);

                    tableData.Cells.FillRow(0, 0,
                        headerArray);

                    if (teamStats.TeamOnlyStats != null)
                    {
                        tableData.Cells[0, teamStats.PlayerStats.Length + 1] =
                            teamStats.TeamOnlyStats.HeaderCell;
                        tableData.Cells.FillRow(
                            teamStats.PlayerStats.Length + 1, 1,
                            teamStats.TeamOnlyStats.AllReportRowCells.Skip(i * colsPerCategory).Take(statCountPerTable).ToArray());
                    }

                    // The total row's header goes in column 0 and its values, sliced like the
                    // headers, start at column 1.
                    tableData.Cells[0,
                        teamStats.PlayerStats.Length + 1 + totalStatRowIndexInclude] =
                        teamStats.TotalStats.HeaderCell;
                    
                    
                    tableData.Cells.FillRow(
                        teamStats.PlayerStats.Length + 1 + totalStatRowIndexInclude,
                        1, teamStats.TotalStats.AllReportRowCells.Skip(i * colsPerCategory).Take(statCountPerTable).ToArray());

                    // Player j goes in row j + 1, in the order of PlayerStats.
                    for (int j = 0; j < teamStats.PlayerStats.Length; j++)
                    {
                        var playerStats = teamStats.PlayerStats[j];
                        tableData.Cells.FillRow(j + 1, 1,
                            playerStats.AllReportRowCells.Skip(i*colsPerCategory).Take(statCountPerTable).ToArray());
                        tableData.Cells[0, j + 1] = playerStats.HeaderCell;
                    }

                    // Starts at the last column and checks it row by row. A null cell moves the
                    // checked column one to the left for that row and all later rows. Any checked
                    // cell that has a right border also gets a bottom border.
                    int lastStatCellRowIndex = tableData.Cells.GetLength(0) - 1;
                    for (int h = 0; h < tableData.Cells.GetLength(1); h++)
                    {
                        if (tableData.Cells[lastStatCellRowIndex, h] == null)
                        {
                            lastStatCellRowIndex--;
                        }

                        if (tableData.Cells[lastStatCellRowIndex, h].BorderStyle.HasFlag(ReportCellBorderStyle.RightBorder))
                        {
                            tableData.Cells[lastStatCellRowIndex, h].BorderStyle |=
                                ReportCellBorderStyle.BottomBorder;
                        }
                    }

                    result.Add(tableData);
                }
            }

            return result.ToArray();
        }
        
        /// <summary>
        /// Hook that receives each header slice before it is written into row 0; the default leaves
        /// the headers unchanged.
        /// </summary>
        protected virtual void AdjustHeaders(TableDataCell[] headers, PaperLayout paperLayout)
        {
            
        }
        
        /// <summary>
        /// A null edit or a null title both yield an empty string.
        /// </summary>
        private static string GetPrintTitle(CustomerEdit edit) => edit?.Title ?? string.Empty;
        /// <summary>
        /// Picks the first available source. With useSelectionOnly it returns SelectedTags even
        /// when that is null. Otherwise it tries FilteredTags, then EditTags, and finally loads the
        /// edit's clips from the data provider. Dictionaries taken from editData are returned as
        /// the same objects.
        /// </summary>
        protected async Task<Dictionary<CustomerClipState, EventTag[]>> GetClipsAndTagsFromEditData(
            PrintEditData editData,
            bool useSelectionOnly)
        {
            if (useSelectionOnly)
            {
                return editData.SelectedTags;
            }

            if (editData.FilteredTags != null)
            {
                return editData.FilteredTags;
            }

            if (editData.EditTags != null)
            {
                return editData.EditTags;
            }

            var clipAndTheirTags = new Dictionary<CustomerClipState, EventTag[]>();
            var clips = await _dataProvider.Clips.GetClips(editData.Edit.Id);
            var contentAdapter = _sportsContentAdapterFactory.GetDefault();
            // Every clip is passed through the default sports content adapter before its tags are
            // read below.
            clips.ForEach(c => contentAdapter.Process(c));

            foreach (var clip in clips)
            {
                clipAndTheirTags.Add(clip, clip.Data.Tags.ToArray());
            }

            return clipAndTheirTags;
        }
    }
}
