/*
 * A game reference extended with a name and a display-id flag.
 */
using LanvaLix.Sport;

namespace LanvaLix.Operations
{
    public class TrainingCourseGameRef : GameRef
    {
        public string Name { get; set; }

        public bool DisplayId { get; set; }
    }
}
