/*
 * Asks to copy the edits with the given ids to one target user.
 */
using System.Collections.Generic;
namespace LanvaLix.Editor
{
    public class CopyEditsInternalRequest
    {
        public ICollection<string> Ids { get; set; }
        public string TargetUserId { get; set; }
    }
}
