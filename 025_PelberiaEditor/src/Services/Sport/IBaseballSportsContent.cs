/*
 * Exposes nullable baseball clip fields for playlist columns on top of the shared sports content
 * contract.
 */
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Services.Sport
{
    public interface IBaseballSportsContent : ISportsContent,
                                              IPlaylistViewColumnSelectorSource
    {
        DateTime? Date { get; }
        string? Pitcher { get; }
        string? Hitter { get; }
        string? Inning { get; }
        /// <summary>
        /// Inning and Score each pair with a separate string sort value property next to the
        /// displayed text.
        /// </summary>
        string? InningSortValue { get; }
        string? Score { get; }
        string? ScoreSortValue { get; }
        string? RunnersOnBase { get; }
        uint? Outs { get; }
        string? Count { get; }
        string? PitchResult { get; }
        string? PitchType { get; }
        double? Velocity { get; }
        string? BipType { get; }
        string? BipResult { get; }
        string? NonBiPResult { get; }
    }
}
