/*
 * Contract for supplying context menus for hit timeline items.
 */
using System.Threading.Tasks;
using Avalonia.Controls;
using Pelberia.Client.Skia.Interfaces;

namespace Pelberia.Editor.View.Abstraction;

internal interface ITimelineItemContextMenuProvider
{
    /// <summary>
    /// The hit is untyped, so each provider filters it here.
    /// </summary>
    bool AcceptsItemHit(object itemHit);

    void OnContextMenuOpening(MouseEventData eventData, object itemHit);

    Task<Control> GetMenuControl(object itemHit);
}
