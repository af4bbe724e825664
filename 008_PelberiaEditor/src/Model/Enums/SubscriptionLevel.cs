namespace Pelberia.Editor.Model.Enums;

/// <remarks>
/// This simple list is the only way to determine thus don't add new levels in middle user would have to be 
/// prompted to upgrade after updating desktop app or if using future lower/higher (higher being future level since 
/// those are lower) the desktop is just limited which should be perfectly already addressed by scope limitations 
/// where scopes would be sent instead of user's locally setting. For all this to make sense it is best to look 
/// for a need to upgrade only when some amount of operation is actually perform and it is determined that it isn't 
/// allowed - some level of per need/scope evauation is in order, and certianly should be avoided things like 
/// Subscription >= SubscriptionLevel.Max
/// </remarks>
public enum SubscriptionLevel
{
    /// <summary>
    /// Declaration order is not a ranking: MaxTrial comes after MaxPlus, so comparisons such as
    /// Subscription &gt;= Max give wrong answers. Append new levels only at the end.
    /// </summary>
    Editor,
    Max,
    MaxPlus,
    MaxTrial
}
