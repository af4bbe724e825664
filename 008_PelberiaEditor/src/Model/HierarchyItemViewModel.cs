/*
 * Holds a collapsed flag that raises a ReactiveUI change notification only when the value really
 * changes.
 */
using ReactiveUI;

namespace Pelberia.Editor.Model
{
    public class HierarchyItemViewModel : ReactiveObject
    {
        public bool _isCollapsed;

        public bool IsCollapsed
        {
            get => _isCollapsed;
            set => this.RaiseAndSetIfChanged(ref _isCollapsed, value);
        }
    }
}
