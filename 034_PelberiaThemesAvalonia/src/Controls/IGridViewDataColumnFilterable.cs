/*
 * Lets a grid data column expose filtering: whether it can be or is filtered, a command to run,
 * its property filters, and a way to get a filter.
 */
using Pelberia.Controls.ViewModels;

namespace Pelberia.Themes.Avalonia.Controls
{
    public interface IGridViewDataColumnFilterable
    {

        bool IsFilterable { get; }
        bool IsFiltered { get; }

        System.Windows.Input.ICommand FilterCommand { get; }

        Pelberia.Controls.ViewModels.PropertyFilterViewModel Filter { get; }

        Pelberia.Controls.ViewModels.FilterViewModelCollection Filters { get; }

        Pelberia.Controls.ViewModels.PropertyFilterViewModel GetOrCreateFilter();
    }
}
