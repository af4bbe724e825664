/*
 * QA annotation states spaced by 100, with Available at 0 as the default.
 */
namespace LanvaLix.VideoAnalysis
{
    public enum QaAnnotationStatus
    {
        Available = 0,
        Queued = 100,
        Reserved = 200,
        Valid = 300,
        Invalid = 400,
        Skipped = 500
    }

}
