/*
 * Creates the leaderboard command that takes SaveToPdfCommandArgs.
 */
namespace TelvaRia.Core.ViewModels.Leaderboards;

public interface ILeaderboardsCommandFactory
{
    ILeaderboardCommand<SaveToPdfCommandArgs> CreateSaveToPdfCommand();
}
