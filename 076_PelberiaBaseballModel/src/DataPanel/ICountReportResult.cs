/*
 * One count report result: its result type, and the player and pitch type it is for. It also holds
 * its all-pitches value and its lead, strike and per-count values, and any of these can be read
 * through a CountReportColumn indexer.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataPanel;
public interface ICountReportResult
{
    PlayerPitchTypeReportResult ResultType { get; }
    Player Player { get; }
    PitchType PitchType { get; }

    CountReportValue AllPitches { get; }
    CountReportResult.LeadOptionsResult LeadOptions { get; }
    CountReportResult.StrikesResult Strikes { get; }
    CountReportResult.CountsResult Counts { get; }

    CountReportValue this[CountReportColumn column] { get; }
}
