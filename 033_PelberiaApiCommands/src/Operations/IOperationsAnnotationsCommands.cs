/*
 * Annotation commands specialised to operations annotation entities.
 */
using LanvaLix.Annotation;

namespace Pelberia.Api.Commands.Operations
{
    public interface IOperationsAnnotationsCommands : IAnnotationCommands<OperationsAnnotation>
    {
    }
}
