namespace Pelberia.Editor.Mvvm;

/// <summary>
/// A delegate command whose argument is of type T; the manager's CreateCommand&lt;T&gt; makes it.
/// </summary>
public interface IDelegateCommand<T> : IDelegateCommand
{
}
