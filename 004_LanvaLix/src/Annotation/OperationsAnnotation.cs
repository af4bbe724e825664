/*
 * Annotation base adding a Content string, which several note annotations inherit without adding
 * members.
 */
namespace LanvaLix.Annotation
{
    public class OperationsAnnotation : Annotation
    {
        public string Content { get; set; }
    }
}
