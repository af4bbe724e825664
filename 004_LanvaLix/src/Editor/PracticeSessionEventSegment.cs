/*
 * Segment of a practice event, given by a type id and a name.
 */
namespace LanvaLix.Editor {

    public class PracticeSessionEventSegment {
        public string TypeId { get; set; }
        public string Name { get; set; }
    }
}
