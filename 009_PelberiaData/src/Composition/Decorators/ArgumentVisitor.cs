/*
 * Adapts a caller-supplied delegate to the visitor interface; Visit just invokes the stored
 * action.
 */
namespace Pelberia.Data.Composition.Decorators;

public class ArgumentVisitor<T> : IArgumentVisitor<T>
{
    private readonly Action<T> _visitor;

    public ArgumentVisitor(Action<T> visitor)
    {
        _visitor = visitor;
    }

    public void Visit(T argument) => _visitor(argument);
}
