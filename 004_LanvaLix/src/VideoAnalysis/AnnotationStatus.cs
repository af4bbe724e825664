/*
 * Annotation states 0 to 5, with Available at 0 as the default value.
 */
namespace LanvaLix.VideoAnalysis
{
    public enum AnnotationStatus
    {
        Available = 0,
        Reserved = 1,
        Annotated = 2,
        Reviewed = 3,
        Skipped = 4,
        Active = 5
    }

}
