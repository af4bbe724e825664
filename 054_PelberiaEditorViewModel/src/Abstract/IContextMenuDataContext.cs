/*
 * Single-method contract: implementers return an untyped object from GetDataContext.
 */
namespace Pelberia.Editor.ViewModel.Abstract;

public interface IContextMenuDataContext
{
    object GetDataContext();
}
