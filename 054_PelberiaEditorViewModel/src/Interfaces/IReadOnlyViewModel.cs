/*
 * Holds a flag that says whether a view model is read-only.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IReadOnlyViewModel
    {
        bool IsReadOnly { get; }
    }
}
