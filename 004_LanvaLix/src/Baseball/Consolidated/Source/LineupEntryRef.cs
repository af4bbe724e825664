/*
 * Refers to a lineup entry by its Position only; TouchRef uses it.
 */
using System.ComponentModel.DataAnnotations;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class LineupEntryRef
    {
        public Position Position { get; set; }
    }
}
