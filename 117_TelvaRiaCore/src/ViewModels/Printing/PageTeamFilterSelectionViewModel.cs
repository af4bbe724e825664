/*
 * Pairs the team filter selection shown on a printed page with a free-text line of additional
 * information displayed alongside it.
 */
using TelvaRia.Core.ViewModels.Filters.Team;

namespace TelvaRia.Core.ViewModels.Printing;

public class PageTeamFilterSelectionViewModel
{
    public PageTeamFilterSelectionViewModel(TeamFilterSelection teamFilterSelection, string additionalInfo)
    {
        TeamFilterSelection = teamFilterSelection;
        AdditionalInfo = additionalInfo;
    }

    public TeamFilterSelection TeamFilterSelection { get; }
    public string AdditionalInfo { get; }
}
