using System.Linq;

namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining team swap operation modes
    /// </summary>
    public enum SwapTeamMode
    {
        /// <summary>
        /// Performs a full switch - does not decide to swap IsHome as per root or not
        /// </summary>
        FullSwitch = 1,
        
        /// <summary>
        /// Ensures that the swap happens in such a way that a team is swapped from away to the home slot
        /// and vice versa. Not dependent upon Root or Channel.
        /// </summary>
        EnsureRoot = 2,

        /// <summary>
        /// Performs All Team Fields Swap.
        /// </summary>
        SwapLineupFlags = 3
    }
}
