/*
 * Writes one team's PitchCom entries for a single game as a one-column CSV. The constructor picks
 * the home or away list according to `exportHomeTeam` and builds `FileName` from the date, teams,
 * doubleheader marker and league. When the chosen list is null or empty, `FileName` stays unset
 * and `ExportToCsvFile` returns without writing. Writing goes straight through CsvHelper rather
 * than the shared helper, so no success or error message is shown.
 */
using CsvHelper;
using CsvHelper.Configuration;
using System.Globalization;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;
using LanvaLix.Baseball.Consolidated;

namespace Pelberia.Baseball.Core.Export;

public class PitchComSingleGameCsvExporter : GameCsvExporterBase
{
    private readonly Game _game;
    private readonly bool _exportHomeTeam;
    /// <summary>
    /// Set only together with `FileName` in `SetFileName`, so a non-empty name guarantees this list
    /// is present.
    /// </summary>
    private IEnumerable<string>? _dataToExport;

    public PitchComSingleGameCsvExporter()
    {
    }

    public PitchComSingleGameCsvExporter(IWindowWrapper window, IDataService dataService, Game game, bool exportHomeTeam, ICsvExportHelper csvExportHelper, IConfigurationProvider configurationProvider, INotificationService notificationService)
        : base(window, dataService, csvExportHelper, configurationProvider, notificationService)
    {
        _game = game ?? throw new ArgumentNullException(nameof(game));
        _exportHomeTeam = exportHomeTeam;

        SetFileName();
    }

    private void SetFileName()
    {
        // A null away team makes this null, and string interpolation then renders that part of the
        // name as empty.
        var awayBattingTeamTeam = _game.AwayTeam?.Team.FullName.Replace(" ", string.Empty);
        var homeBattingTeamTeam = _game.HomeTeam.Team.FullName.Replace(" ", string.Empty);

        string battingTeam;
        if (_exportHomeTeam)
        {
            // The home branch returns before any name is built when the home list is null or
            // empty.
            if (_game.PitchComHomeTeam?.Any() != true)
            {
                return;
            }

            battingTeam = homeBattingTeamTeam;
            _dataToExport = _game.PitchComHomeTeam!;
        }
        else
        {
            if (_game.PitchComAwayTeam?.Any() == true)
            {
                battingTeam = awayBattingTeamTeam;
                _dataToExport = _game.PitchComAwayTeam!;
            }
            else
            {
                return;
            }
        }

        // A doubleheader label already ends with "_", so the format adds no separator after it.
        var doubleHeader = _game.DoubleHeader switch
        {
            DoubleHeader.None => string.Empty,
            DoubleHeader.Game1 => Resources.Core.Master.DH1.Replace("-", string.Empty) + "_",
            DoubleHeader.Game2 => Resources.Core.Master.DH2.Replace("-", string.Empty) + "_",
            _ => string.Empty,
        };

        var leagueName = _game.Season.League.Name.Replace(" ", string.Empty);

        // Example: away "North City", home "South Bay", no doubleheader, league "Pro League",
        // exporting the home side gives
        // "PitchCom_<yyyy-MM-dd>_NorthCity_<At>_SouthBay_ProLeague_(SouthBay)", where <At> is the
        // resource text.
        FileName = $"PitchCom_{_game.Date:yyyy-MM-dd}_{awayBattingTeamTeam}_{Resources.Core.Master.At}_{homeBattingTeamTeam}_{doubleHeader}{leagueName}_({battingTeam})";
    }

    public override async Task ExportToCsvFile(string csvFilePath)
    {
        if (string.IsNullOrWhiteSpace(FileName))
        {
            return;
        }

        // Invariant culture keeps CsvHelper's output independent of the machine's regional
        // settings.
        var configuration = new CsvConfiguration(CultureInfo.InvariantCulture);

        // This `StreamWriter` constructor overwrites an existing file rather than appending to it.
        await using var writer = new StreamWriter(csvFilePath);
        // With `leaveOpen: false`, disposing the CSV writer also disposes the stream writer.
        await using var csv = new CsvWriter(writer, configuration, leaveOpen: false);

        // Each entry becomes one record holding a single field, so the file has one line per entry
        // and no header; CsvHelper quotes values when needed.
        foreach (var value in _dataToExport!)
        {
            csv.WriteField(value);
            await csv.NextRecordAsync();
        }
    }
}
