/*
 * Declares a covariant interface for objects that produce a result of type T.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IWithResult<out T>
    {
        T GetResult();
    }
}
