/*
 * View contract that returns the data item found for the given mouse event.
 */
namespace Pelberia.Client.Skia.Interfaces;
public interface IViewWithContextMenu
{
    object GetDataItemHit(MouseEventData mouseData);
}
