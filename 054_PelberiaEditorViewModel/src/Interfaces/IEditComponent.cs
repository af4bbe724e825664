/*
 * Marks a component tied to an edit through its edit id.
 */
namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IEditComponent
    {
        string EditId { get; }
    }
}
