/*
 * Operations annotation storing separate pitcher and hitter note strings alongside the inherited
 * Content.
 */
namespace LanvaLix.Annotation
{
    public class PlayerNotesAnnotation : OperationsAnnotation
    {
        public string PitcherNotes { get; set; }

        public string HitterNotes { get; set; }
    }
}
