/*
 * Context menu item with no command whose child popup is picked by the given contract. It passes
 * the supplied data context, which may be null, to that popup through GetDataContext.
 */
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.ViewModel.Abstract;

public class CustomChildContentContextMenuItemViewModel : ContextMenuItemViewModel, IContextMenuDataContext
{
    public object? DataContext { get; }

    public object? GetDataContext()
    {
        return DataContext;
    }

    public CustomChildContentContextMenuItemViewModel(string text, string customChildPopupContentContract, object? dataContext)
        : base(text, null, customChildPopupContentContract: customChildPopupContentContract)
    {
        DataContext = dataContext;
    }
}
