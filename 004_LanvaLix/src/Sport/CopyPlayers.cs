/*
 * Request shape listing player ids to copy and a custom owner.
 */
namespace LanvaLix.Sport
{
    using System.Collections.Generic;

    public class CopyPlayers
    {
        public List<string> PlayerIds { get; set; }
        public OwnerRef CustomOwner { get; set; }
    }
}
