/*
 * Creates leaderboard save-to-PDF commands by passing the five services it receives at
 * construction to a new SaveToPdfCommand.
 */
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.Printing;
using TelvaRia.Core.ViewModels.Printing;
using TelvaRia.Model.Services;
using Pelberia.Common;

namespace TelvaRia.Core.ViewModels.Leaderboards;

public class LeaderboardsCommandFactory : ILeaderboardsCommandFactory
{
    private readonly IAppFileDialogService _appFileDialogService;
    private readonly ILinksNavigator _linksNavigator;
    private readonly IPdfGenerationService<LeaderboardsPdfArgs> _pdfGenerationService;
    private readonly IDataProvider _dataProvider;
    private readonly IMessageBoxService _messageBoxService;

    public LeaderboardsCommandFactory(
        IAppFileDialogService appFileDialogService,
        ILinksNavigator linksNavigator,
        IPdfGenerationService<LeaderboardsPdfArgs> pdfGenerationService,
        IDataProvider dataProvider,
        IMessageBoxService messageBoxService)
    {
        _appFileDialogService = appFileDialogService;
        _linksNavigator = linksNavigator;
        _pdfGenerationService = pdfGenerationService;
        _dataProvider = dataProvider;
        _messageBoxService = messageBoxService;
    }

    /// <summary>
    /// Each call returns a new command, but every command built by one factory gets the same
    /// service instances that were injected here. No setup or call order is needed beforehand.
    /// </summary>
    public ILeaderboardCommand<SaveToPdfCommandArgs> CreateSaveToPdfCommand()
    {
        return new SaveToPdfCommand(_appFileDialogService, _linksNavigator, _pdfGenerationService, _dataProvider, _messageBoxService);
    }
}
