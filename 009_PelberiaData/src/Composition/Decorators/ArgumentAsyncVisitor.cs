/*
 * Adapts a caller-supplied async delegate to the async visitor interface; VisitAsync returns the
 * delegate's own task.
 */
namespace Pelberia.Data.Composition.Decorators;

public class ArgumentAsyncVisitor<T> : IArgumentAsyncVisitor<T>
{
    private readonly Func<T, Task> _visitor;

    public ArgumentAsyncVisitor(Func<T, Task> visitor)
    {
        _visitor = visitor;
    }

    public Task VisitAsync(T argument) => _visitor(argument);
}
