/*
 * Records a view, an optional selectable item and the mouse data of a selection event, copying the
 * item's selected flag at construction; a null item counts as not selected.
 */
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Timeline;

public class SelectionState
{
    public SelectionState(View view, ISelectable? dataItem, MouseEventData mouseData) =>
        (View, DataItem, MouseData, IsSelected) =
        (view, dataItem, mouseData, dataItem?.IsSelected == true);

    public ISelectable? DataItem { get; }
    public MouseEventData? MouseData { get; }
    public View View { get; }
    public bool IsSelected { get; }
    public bool Handled { get; set; }

    /// <summary>
    /// Gives false when there is no mouse data or the flag is not set.
    /// </summary>
    public bool HasModifier(ModifierKeys modifier) => MouseData?.ModifierKeys.HasFlag(modifier) == true;
}
