/*
 * Baseball subtype of Annotation that adds no members beyond an empty constructor.
 */
namespace LanvaLix.Annotation
{
    public class BaseballAnnotation : Annotation
    {
        public BaseballAnnotation()
        {

        }
    }
}
