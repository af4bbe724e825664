/*
 * Request shape listing team ids to copy and a custom owner.
 */
namespace LanvaLix.Sport
{
    using System.Collections.Generic;

    public class CopyTeams
    {
        public List<string> TeamIds { get; set; }
        public OwnerRef CustomOwner { get; set; }
    }
}
