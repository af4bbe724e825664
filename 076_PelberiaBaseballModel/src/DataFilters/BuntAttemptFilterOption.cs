/*
 * Lists bunt-attempt kinds. AllBuntAttempts (6) comes before Other (7), so inserting a member
 * above Other shifts Other's value.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    /// <summary>
    /// Represents bunt-attempt classifications.
    /// </summary>
    public enum BuntAttemptFilterOption : int
    {
        None = 0,
        BuntSacrificeAttempt,
        BuntHitAttempt,
        BuntDragAttempt,
        BuntPushAttempt,
        BuntSqueezeAttempt,
        AllBuntAttempts,
        Other,
    }
}
