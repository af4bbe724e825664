/*
 * Empty Annotation subclass that BasketballGameAnnotation derives from.
 */
namespace LanvaLix.Annotation
{
    public class BasketballAnnotation : Annotation
    {
    }
}
