using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Timeline;

/// <summary>
/// Represents a row viewmodel that can be categorized by team and player.
/// </summary>
internal interface ICategorizedRowViewModel
{
    /// <summary>
    /// The team tag, if such, this row categorizes.
    /// </summary>
    public EventTag Team { get; }
    
    /// <summary>
    /// The player tag, if such, this row categorizes.
    /// </summary>
    public EventTag Player { get; }

    /// <summary>
    /// Returns whether the categorization of this row matches the given team and player, if any.
    /// </summary>
    public bool IsCategoryMatch(EventTag teamTag, EventTag playerTag);
    
    /// <summary>
    /// Returns whether the given team tag equals the teamtag categorized by this row, if any;
    /// </summary>
    public bool IsTeamMatch(EventTag teamTag);
    
    /// <summary>
    /// Returns whether the given player tag equals the playertag categorized by this row, if any;
    /// </summary>
    public bool IsPlayerMatch(EventTag playerTag);
}
