/*
 * The synchronous form of the argument visitor, also contravariant in its argument type.
 */
namespace Pelberia.Data.Composition.Decorators;

public interface IArgumentVisitor<in T>
{
	void Visit(T argument);
}
