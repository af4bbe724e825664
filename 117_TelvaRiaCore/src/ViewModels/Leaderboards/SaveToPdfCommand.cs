/*
 * Exports the shown leaderboard to a PDF. It asks for a target path and stops if none is chosen.
 * It then turns each selected filter id from the filter view model into a model object through the
 * data provider. Rows, column order, title and filters go to the PDF service, and the file is
 * opened if the service reports success, while a failure during generation is logged and shown to
 * the user.
 */
using TelvaRia.Core.Extensions;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Printing;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Core.ViewModels.Printing;
using TelvaRia.Model;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using Pelberia.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelvaRia.Core.ViewModels.Leaderboards
{
    public class SaveToPdfCommand : ILeaderboardCommand<SaveToPdfCommandArgs>
    {
        private readonly IAppFileDialogService _appFileDialogService;
        private readonly ILinksNavigator _linksNavigator;
        private readonly IPdfGenerationService<LeaderboardsPdfArgs> _pdfGenerationService;
        private readonly IDataProvider _dataProvider;
        private readonly IMessageBoxService _messageBoxService;

        public SaveToPdfCommand(IAppFileDialogService appFileDialogService, ILinksNavigator linksNavigator, IPdfGenerationService<LeaderboardsPdfArgs> pdfGenerationService, IDataProvider dataProvider, IMessageBoxService messageBoxService)
        {
            _appFileDialogService = appFileDialogService;
            _linksNavigator = linksNavigator;
            _pdfGenerationService = pdfGenerationService;
            _dataProvider = dataProvider;
            _messageBoxService = messageBoxService;
        }

        public async Task Execute(SaveToPdfCommandArgs args)
        {
            var path = await _appFileDialogService.ShowPdfFileDialog(string.Empty, "Leaderboards Report");
            // A cancelled dialog gives a null or empty path, and then nothing is resolved or
            // generated.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Filter resolution sits before the try block, so the message box only reports errors
            // from saving and opening the file.
            var pdfArgs = await AssignSelectedFiltersToPdfArgs(args);
            try
            {
                // The service returns a flag; the file is opened only when it is true.
                var save = await _pdfGenerationService.SaveToPdfWithLogging(args.Title, pdfArgs, path);
                if (save)
                {
                    _linksNavigator.OpenLocalLink(path);
                }
            }
            catch (Exception ex)
            {
                await _messageBoxService.LogErrorAndNotify(ex, "An error occurred. Failed to generate Leaderboards Pdf.");
            }
        }

        private async Task<LeaderboardsPdfArgs> AssignSelectedFiltersToPdfArgs(SaveToPdfCommandArgs args)
        {
            var leaderboardsFilterViewModel = args.LeaderboardsFilterViewModel;

            var selectedTeamId = leaderboardsFilterViewModel.Teams.Selected.Id;
            var selectedLeagueId = leaderboardsFilterViewModel.Leagues.Selected.Id;
            var selectedCompetitionId = leaderboardsFilterViewModel.Competitions.Selected.Id;
            var selectedSeasonId = leaderboardsFilterViewModel.Seasons.Selected.Id;
            var selectedDivisionId = leaderboardsFilterViewModel.Divisions.Selected.Id;
            var selectedConferenceId = leaderboardsFilterViewModel.Conferences.Selected.Id;
            // An empty team id means all teams and uses Team.All without a lookup.
            var team = selectedTeamId.IsEmpty ? Team.All : (await _dataProvider.GetTeam(selectedTeamId));

            var reportType = leaderboardsFilterViewModel.ReportType.Selected.Model;
            // Only the player and team offensive report types set offensive to true; every other
            // type gives false.
            var offensive = reportType == Model.Reporting.ReportType.PlayerOffensive || reportType == Model.Reporting.ReportType.TeamOffensive;

            var leagues = (await _dataProvider.GetLeagues());
            // The league is matched by id from the full list, and FirstOrDefault gives null when
            // no league matches.
            var league = leagues.FirstOrDefault(p => p.Id == selectedLeagueId);
            var division = await GetDivision(selectedDivisionId, league);
            var competition = await GetCompetition(selectedCompetitionId, league);
            // Seasons are fetched for the league and matched by id; unlike team, division,
            // competition and conference, league and season have no All value for an empty id.
            var seasons = await _dataProvider.GetSeasons(league.Id);
            var season = seasons.FirstOrDefault(p => p.Id == selectedSeasonId);
            var conference = await GetConference(selectedConferenceId, league);

            var pdfArgs = BuildPdfArgs(args.Title, args.LeaderboardRows, args.OrderedColumnKeys, team, offensive, league, division, competition, season, conference);
            return pdfArgs;
        }

        private LeaderboardsPdfArgs BuildPdfArgs(string title, IReadOnlyCollection<LeaderboardsRowViewModel> leaderboardRows, IReadOnlyCollection<string> orderedColumnKeys, Team team, bool offensive, League league, Division division, Competition competition, Season season, Conference conference)
        {
            // The resolved selections are packed into a TeamFilterSelection, which the PDF args
            // carry together with the rows, column keys and title.
            var filters = new TeamFilterSelection
            {
                Competition = competition,
                Division = division,
                Team = team,
                League = league,
                Season = season,
                Conference = conference,
                Offensive = offensive
            };

            return new LeaderboardsPdfArgs(filters, leaderboardRows, orderedColumnKeys, title);
        }

        private async Task<Conference> GetConference(EntityId selectedConferenceId, League league)
        {
            // An empty id picks the Conference.All value; otherwise the first conference of the
            // league with that id is used, or null if there is none.
            var conference = selectedConferenceId.IsEmpty ? Conference.All : (await _dataProvider.GetConferences(league.Id, default)).FirstOrDefault(p => p.Id == selectedConferenceId);
            return conference;
        }

        private async Task<Competition> GetCompetition(EntityId competitionId, League league)
        {
            var competition = competitionId.IsEmpty ? Competition.All : (await _dataProvider.GetCompetitions(league.Id)).FirstOrDefault(p => p.Id == competitionId);
            return competition;
        }

        private async Task<Division> GetDivision(EntityId selectedDivisionId, League league)
        {
            var division = selectedDivisionId.IsEmpty ? Division.All : (await _dataProvider.GetDivisions(league.Id)).FirstOrDefault(p => p.Id == selectedDivisionId);
            return division;
        }
    }
}
