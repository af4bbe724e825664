/*
 * Concrete annotation with no added members, and the base of the game logger annotation.
 */
namespace Pelberia.Baseball.DataContracts.Annotations
{
    public class SportAnnotation : Annotation
    {
    }
}
