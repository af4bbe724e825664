/*
 * Concrete annotation that adds no members and serves as the base of PracticeSessionAnnotation.
 */
using LanvaLix.Baseball;

namespace Pelberia.Baseball.DataContracts.Annotations
{
    public class BaseballAnnotation : Annotation
    {
    }
}
