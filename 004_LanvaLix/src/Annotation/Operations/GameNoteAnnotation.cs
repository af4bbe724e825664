/*
 * Abstract annotation base adding a content type string, with nullable checks off.
 */
#nullable disable

using LanvaLix.Operations;

namespace LanvaLix.Annotation.Operations
{
    public abstract class GameNoteAnnotation : OperationsAnnotation
    {
        /// <summary>
        /// No validation here, so this may be null.
        /// </summary>
        public string ContentType { get; set; }
    }
}
