/*
 * An asynchronous visitor of one argument; because T is contravariant, a visitor of a base type
 * also serves derived arguments.
 */
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.Decorators;

public interface IArgumentAsyncVisitor<in T>
{
	Task VisitAsync(T argument);
}
