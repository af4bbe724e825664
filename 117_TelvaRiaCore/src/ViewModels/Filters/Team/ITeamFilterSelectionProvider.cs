/*
 * Supplies a TeamFilterSelection on request; its single method takes no input.
 */
namespace TelvaRia.Core.ViewModels.Filters.Team;

public interface ITeamFilterSelectionProvider
{
    TeamFilterSelection GetFilterSelection();
}
