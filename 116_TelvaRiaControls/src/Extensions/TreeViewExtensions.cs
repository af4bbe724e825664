using Avalonia.Controls;

namespace TelvaRia.Controls.Extensions;

public static class TreeViewExtensions
{
    /// <summary>
    /// Subscribes to the tree's own containers; each prepared child then gets the same handlers,
    /// so the whole hierarchy is covered as it opens.
    /// </summary>
    public static void FixItemDematerializedBug(this TreeView treeView)
    {
        treeView.ContainerClearing += OnItemDematerialized;
        treeView.ContainerPrepared += OnItemMaterialized;
    }

    static void OnItemMaterialized(object? sender, ContainerPreparedEventArgs e)
    {
        // Nested items prepare their own containers, so handlers are attached per container to
        // reach deeper levels.
        var treeViewItem = (TreeViewItem) e.Container;
        treeViewItem.ContainerClearing += OnItemDematerialized;
        treeViewItem.ContainerPrepared += OnItemMaterialized;
    }

    static void OnItemDematerialized(object? sender, ContainerClearingEventArgs e)
    {
        // Handlers are detached before clearing the items so a recycled container carries no
        // subscriptions into its next use.
        var treeViewItem = (TreeViewItem) e.Container;
        treeViewItem.ContainerClearing -= OnItemDematerialized;
        treeViewItem.ContainerPrepared -= OnItemMaterialized;

        // Clearing the items releases the children of a container that is no longer shown.
        treeViewItem.ItemsSource = null;
    }
}
