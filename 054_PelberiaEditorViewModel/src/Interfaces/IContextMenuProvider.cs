using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    /// <summary>
    /// Exposes a context menu to other application parts. Use the <see cref="IAddMenuProvider"/> instead if needed.
    /// </summary>
	public interface IContextMenuProvider
    {
        /// <summary>
        /// Read only when CanShowMenu is true.
        /// </summary>
        IEnumerable<ContextMenuItemViewModel> MenuItems { get; }
        bool CanShowMenu { get; }
    }
}
