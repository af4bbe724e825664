/*
 * Inherits the annotation commands for BaseballAnnotation and adds a batch restore by ids that
 * returns no per-id result.
 */
using LanvaLix.Annotation;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IBaseballAnnotationsCommands
        : IAnnotationCommands<BaseballAnnotation>
    {
        Task Restore(
            IEnumerable<string> ids,
            CancellationToken cancellationToken = default);
    }
}
