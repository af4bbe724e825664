/*
 * Adds to the SportAnnotation annotation commands a Restore call that takes a set of ids and
 * returns no payload.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Annotation;
using System.Threading;

namespace Pelberia.Api.Commands.Sport
{
	public interface ISportAnnotationsCommands : IAnnotationCommands<SportAnnotation>
	{
		Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default);
    }
}
