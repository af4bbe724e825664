/*
 * Annotation commands specialised to basketball annotation entities.
 */
using LanvaLix.Annotation;

namespace Pelberia.Api.Commands.Basketball
{
    public interface IBasketballAnnotationCommands : IAnnotationCommands<BasketballAnnotation>
    {
    }
}
