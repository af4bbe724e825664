/*
 * Builds printable statistics tables from the clips and tags of one or more edits, leaving the
 * stat calculation, the file-name suffix and the final composer to subclasses. GetReport gets each
 * edit's clip-to-tag map through GetClipsAndTagsFromEditData. It hands that map to the abstract
 * GetReportStats and then turns the stats into tables with ConvertReportStatsToTableData. In
 * composite mode all edits are merged into one set of tables; otherwise each edit gets its own
 * named set. Teams with many stat columns are split into several tables whose width is capped by
 * GetMaxNumberOfStatColumns.
 */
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

namespace Pelberia.Editor.ViewModel.Services.Reporting;

public abstract class EditReportDataProviderBase : IReportDataProvider<PrintEditEventArgs>
{
    /// <summary>
    /// Only read when an edit carries no pre-collected tags, to load its clips from storage.
    /// </summary>
    private readonly IDataProvider _dataProvider;
    private readonly ISportsContentAdapterFactory _sportsContentAdapterFactory;

    protected EditReportDataProviderBase(IDataProvider dataProvider, ISportsContentAdapterFactory sportsContentAdapterFactory)
    {
        _dataProvider = dataProvider;
        _sportsContentAdapterFactory = sportsContentAdapterFactory;
    }

    /// <summary>
    /// The default has no cap, so each team's stats fit in one table; subclasses can narrow it per
    /// paper layout.
    /// </summary>
    protected virtual int GetMaxNumberOfStatColumns(PaperLayout paperLayout) => int.MaxValue;

    public async Task<IReportComposerBase> GetReport(PrintEditEventArgs printArgs, bool useSelectionOnly, bool isComposite, string customTitle, PaperLayout paperLayout)
    {
        int maxNumberOfStatColumns = GetMaxNumberOfStatColumns(paperLayout);

        // A caller-supplied title wins even if empty; only null falls back to the derived title,
        // and the file name is that title plus the subclass suffix.
        var title = customTitle ?? GetPrintTitle(printArgs.Edits.Select(e => e.Edit).ToArray());
        string fileName = title;
        fileName += GetFileNameEnding();

        if (isComposite == true)
        {
            // In composite mode, clips from every edit are merged into one map; Add throws if two
            // edits yield the same clip key.
            Dictionary<CustomerClipState, EventTag[]> clipAndTheirTags = new Dictionary<CustomerClipState, EventTag[]>();

            // The sport of the first edit is used for the whole merged report.
            var sportId = printArgs.Edits.First().Edit.Sport?.Id;

            foreach (var edit in printArgs.Edits)
            {
                var dict = await GetClipsAndTagsFromEditData(edit, useSelectionOnly);
                foreach (var clip in dict)
                {
                    clipAndTheirTags.Add(clip.Key, clip.Value);
                }
            }

            ReportStats stats = GetReportStats(sportId, clipAndTheirTags.ToDictionary(c => c.Key.Data, c => c.Value));
            List<(string name, TableData[] data)> reportListData = new List<(string name, TableData[] data)>()
            {
                (fileName, ConvertReportStatsToTableData(null, stats, maxNumberOfStatColumns, paperLayout))
            };

            // The footer lists each edit's own title, and the file name doubles as the upper-left
            // header.
            return CreateReportComposer(reportListData, title, fileName, printArgs.Edits.Select(e => GetPrintTitle(e.Edit)).ToArray(), fileName, paperLayout);
        }
        else
        {
            List<(string name, TableData[] data)> reportListData = new List<(string name, TableData[] data)>();
            foreach (var editData in printArgs.Edits)
            {
                var dict = await GetClipsAndTagsFromEditData(editData, useSelectionOnly);
                // Each edit is computed alone, with its own sport and its own teams order, and
                // becomes one named entry.
                ReportStats stats = GetReportStats(editData.Edit.Sport?.Id, dict.ToDictionary(c => c.Key.Data, c => c.Value));

                reportListData.Add((GetPrintTitle(editData.Edit), ConvertReportStatsToTableData(editData.TeamsOrder, stats, maxNumberOfStatColumns, paperLayout)));
            }

            return CreateReportComposer(reportListData, title, fileName, null, null, paperLayout);
        }
    }

    public abstract string GetFileNameEnding();

    public abstract ReportStats GetReportStats(string sportId, Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags);

    protected abstract IReportComposerBase CreateReportComposer(List<(string name, TableData[] data)> editStats, string title, string fileName, string[] reportFooter, string upperLeftHeader, PaperLayout paperLayout);

    protected TableData[] ConvertReportStatsToTableData(string[] teamsOrder, ReportStats stats, int maxNumberOfStatColumns, PaperLayout paperLayout)
    {
        List<TableData> data = new();

        // Teams named in teamsOrder take their array index as order; unlisted teams get
        // int.MaxValue so they sort after the listed ones, alphabetically among themselves.
        if (teamsOrder != null)
        {
            foreach (var team in stats.Teams)
            {
                if (teamsOrder.Contains(team.TeamName))
                {
                    team.TeamOrder = Array.IndexOf(teamsOrder, team.TeamName);
                }
                else
                {
                    team.TeamOrder = int.MaxValue;
                }
            }
        }

        foreach (var team in stats.Teams.OrderBy(t => t.TeamOrder).ThenBy(t => t.TeamName))
        {
            // Teams with no total stat columns produce no table at all.
            if (team.TotalStats.Stats.Length != 0)
            {
                decimal totalCount = team.TotalStats.Stats.Length;
                // Example: 25 stats with a cap of 10 gives ceil(2.5)=3 chunks and chunkCount
                // ceil(25/3)=9, so widths 9, 9 and, for the last chunk, 25-18=7. With the default
                // cap there is 1 chunk of all 25.
                decimal numberOfChunks = Math.Ceiling(totalCount / maxNumberOfStatColumns);
                int chunkCount = numberOfChunks == 1 ? (int)totalCount : (int)Math.Ceiling(totalCount / numberOfChunks);

                for (int i = 0; i < numberOfChunks; i++)
                {
                    var tableData = new TableData();
                    int hasTeamOnly = team.TeamOnlyStats != null ? 1 : 0;
                    int colCount = chunkCount;
                    if (numberOfChunks > 1)
                    {
                        if (i == numberOfChunks - 1 && totalCount % numberOfChunks != 0)
                        {
                            colCount = (int)(totalCount - (i * chunkCount));
                        }
                    }
                    // The first index is the column, with 0 holding row header cells. The second
                    // index is the row: 0 for headers, 1..PlayerStats.Length for players, then the
                    // team-only row if present, and the total row last.
                    tableData.Cells = new TableDataCell[1 + colCount, team.PlayerStats.Length + 2 + hasTeamOnly];
                    // Headers take one more cell than the data columns so the header row also
                    // fills slot 0.
                    TableDataCell[] headers = team.Headers.Skip(i * chunkCount).Take(colCount + 1).ToArray();
                    AdjustHeaders(headers, paperLayout);
                    tableData.Cells.FillRow(0, 0, headers);

                    if (team.TeamOnlyStats != null)
                    {
                        tableData.Cells[0, team.PlayerStats.Length + 1] = team.TeamOnlyStats.HeaderCell;
                        tableData.Cells.FillRow(team.PlayerStats.Length + 1, 1, team.TeamOnlyStats.AllReportRowCells.Skip(i * chunkCount).Take(colCount).ToArray());
                    }

                    tableData.Cells[0, team.PlayerStats.Length + 1 + hasTeamOnly] = team.TotalStats.HeaderCell;
                    tableData.Cells.FillRow(team.PlayerStats.Length + 1 + hasTeamOnly, 1, team.TotalStats.AllReportRowCells.Skip(i * chunkCount).Take(colCount).ToArray());

                    for (int j = 0; j < team.PlayerStats.Length; j++)
                    {
                        var playerStat = team.PlayerStats[j];

                        tableData.Cells.FillRow(j + 1, 1, playerStat.AllReportRowCells.Skip(i * chunkCount).Take(colCount).ToArray());

                        tableData.Cells[0, j + 1] = playerStat.HeaderCell;
                    }

                    // Starting at the last column, each row index is checked; a null cell moves
                    // the column back by one for that and all later rows. A cell with a top border
                    // there also gets a bottom border.
                    int lastRowNotNull = tableData.Cells.GetLength(0) - 1;

                    for (int j = 0; j < tableData.Cells.GetLength(1); j++)
                    {
                        if (tableData.Cells[lastRowNotNull, j] == null)
                        {
                            lastRowNotNull--;
                        }
                        if (tableData.Cells[lastRowNotNull, j].BorderStyle.HasFlag(ReportCellBorderStyle.TopBorder))
                        {
                            tableData.Cells[lastRowNotNull, j].BorderStyle |= ReportCellBorderStyle.BottomBorder;
                        }
                    }

                    data.Add(tableData);
                }
            }
        }

        return data.ToArray();
    }

    /// <summary>
    /// No-op hook that subclasses can use to reshape header cells for the chosen paper layout.
    /// </summary>
    protected virtual void AdjustHeaders(TableDataCell[] headers, PaperLayout paperLayout) { }

    /// <summary>
    /// Example: no edits gives an empty string, one edit gives its title or "", and three edits
    /// give "3 Edits" or "3 Timelines", judged only by the first edit's type.
    /// </summary>
    private static string GetPrintTitle(params CustomerEdit[] edits)
    {
        if (edits.Length == 0)
            return string.Empty;

        if (edits.Length == 1)
            return edits[0].Title ?? "";

        return $"{edits.Length} {(edits[0].EditType == EditType.CustomEdit ? "Edits" : "Timelines")}";
    }

    protected async Task<Dictionary<CustomerClipState, EventTag[]>> GetClipsAndTagsFromEditData(PrintEditData editData, bool useSelectionOnly)
    {
        // Sources are tried in a fixed order: the selection when requested, then filtered tags,
        // then edit tags, then storage. The caller's dictionaries are returned directly, not
        // copied.
        if (useSelectionOnly)
            return editData.SelectedTags;

        if (editData.FilteredTags != null) 
            return editData.FilteredTags;

        if (editData.EditTags != null) 
            return editData.EditTags;

        Dictionary<CustomerClipState, EventTag[]> clipAndTheirTags = new Dictionary<CustomerClipState, EventTag[]>();

        var clipsFromDb = (await _dataProvider.Clips.GetClips(editData.Edit.Id)).ToList();

        var contentAdapter = _sportsContentAdapterFactory.GetDefault();
        // Every loaded clip is run through the default sports content adapter before its tags are
        // read below.
        clipsFromDb!.ForEach(c => contentAdapter.Process(c));

        foreach (var clip in clipsFromDb)
        {
            clipAndTheirTags.Add(clip, clip.Data.Tags.ToArray());
        }

        return clipAndTheirTags;
    }
}
