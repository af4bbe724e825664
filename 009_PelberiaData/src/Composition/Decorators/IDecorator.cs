/*
 * Wraps a task of any result type and returns a task with the same result type.
 */
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.Decorators;

public interface IDecorator
{
	Task<T> Decorate<T>(Task<T> task);
}
