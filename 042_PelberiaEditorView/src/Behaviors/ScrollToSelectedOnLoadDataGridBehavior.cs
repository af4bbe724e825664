/*
 * Scrolls the data grid to its selected item, if there is one, on the first load only; later loads
 * leave the scroll position alone.
 */
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Editor.View.Behaviors;

public class ScrollToSelectedOnLoadDataGridBehavior : Behavior<DataGrid>
{
    private bool _isFirstLoad = true;

    protected override void OnLoaded()
    {
        base.OnLoaded();

        if (_isFirstLoad)
        {
            _isFirstLoad = false;

            var selectedNode = AssociatedObject!.SelectedItem;
            if (selectedNode != null)
            {
                AssociatedObject.ScrollIntoView(selectedNode, null);
            }
        }
    }
}
