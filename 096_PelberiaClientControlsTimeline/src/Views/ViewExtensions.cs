/*
 * Extension methods for walking a view tree: depth-first listing of descendants with a depth
 * limit, filtering them by type, and searching upward for the nearest enclosing grid.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.Timeline.Views;

public static class ViewExtensions
{
    /// <summary>
    /// Lazy pre-order walk: each child comes before its own descendants. maxDepth 1 yields only
    /// direct children, and 0 yields nothing.
    /// </summary>
    public static IEnumerable<View> GetDescendants(this Pelberia.Client.Skia.Layout.Container container, int maxDepth = int.MaxValue)
    {
        if(maxDepth == 0) { yield break; }
        foreach(var child in container.Children)
        {
            yield return child;
            if(child is Pelberia.Client.Skia.Layout.Container c) foreach(var d in c.GetDescendants(maxDepth - 1)) yield return d;
        }
    }
        
    public static IEnumerable<TView> FindDescendantsOfType<TView>(this Pelberia.Client.Skia.Layout.Container container, int maxDepth = int.MaxValue) where TView : View 
        => container.GetDescendants(maxDepth).OfType<TView>();
    
    /// <summary>
    /// Walks up through parents; if no Grid is found, the search ends at the root and returns null.
    /// It also returns null when the view has no parent.
    /// </summary>
    public static Grid GetParentGrid(this View view)
    {
        var parent = view.Parent;
    
        while(parent is not Grid && parent?.Parent is not null)
        {
            parent = parent.Parent;
        }
    
        return parent as Grid;
    }
    
    /// <summary>
    /// The same upward search, but it stops only at a TGrid; the result is returned typed as Grid.
    /// </summary>
    public static Grid GetParentGrid<TGrid>(this View view)
        where TGrid : Grid
    {
        var parent = view.Parent;
    
        while(parent is not TGrid && parent?.Parent is not null)
        {
            parent = parent.Parent;
        }
    
        return parent as TGrid;
    }
}
