/*
 * Contract for sorting a GridView: attach, detach, and sync sort from a list proxy.
 */
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Behaviors;

internal interface ISortBehavior
{
    void Attach(GridView gridView);
    void Detach();
    void TrySynchronizeSortFromListProxy();
}
