/*
 * Names player comps categories: top lists by league, competition, division, conference, network
 * or domestic league, plus role models, transfers, drafts and historic lists.
 */
namespace LanvaLix.Basketball.Comps;

public enum PlayerCompsCategory
{
    Unknown,
    
    TopLeagueComps,
    TopCompetitionComps,
    TopDivisionComps,
    TopConferenceComps,
    TopCompsFromNetwork,
    TopDomesticLeagueComps,

    TopNBARoleModels,

    TopTransferComps,
    TopDraftComps,

    HistoricLeagueComps,
    HistoricCompetitionComps,
    HistoricDivisionComps,
    HistoricConferenceComps,
    HistoricDomesticLeagueComps,

    /// <summary>
    /// Values are implicit, so this member sits last to keep every earlier number unchanged.
    /// </summary>
    TopWNBARoleModels
}
