/*
 * Whether one user, by id, has highlighted the owning item.
 */
using Newtonsoft.Json;

namespace LanvaLix.Editor
{
    public class Highlight
    {
        public string UserId { get; set; }
        public bool IsHighlighted { get; set; }
    }
}
