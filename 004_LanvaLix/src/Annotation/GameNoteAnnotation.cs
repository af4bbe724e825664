/*
 * Abstract base for game note annotations, adding a content type to the inherited Content.
 */
namespace LanvaLix.Annotation
{
    public abstract class GameNoteAnnotation : OperationsAnnotation
    {
        public string ContentType { get; set; }
    }
}
