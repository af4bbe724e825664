/*
 * Creates shared PDF controls: a titled header, a compact team filtering summary with optional
 * extra text, and a footer that carries a numbering label. Margins are optional on the header and
 * the summary.
 */
using Avalonia;
using Avalonia.Controls;
using TelvaRia.Core.ViewModels.Filters.Team;

namespace TelvaRia.App.Services.Printing;

public interface IPdfControlsFactory
{
    Control GetHeader(string title, Thickness? margin = null);
    Control GetTeamFilteringCompactSummary(
        TeamFilterSelection teamFilterSelection,
        string? additionalInfo = null,
        Thickness? margin = null);
    Control GetFooter(string numberingLabel);
}
