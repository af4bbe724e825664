using Pelberia;
using Avalonia.Controls;
using Avalonia.Controls.Generators;

namespace TelvaRia.Controls.Extensions;

public static class TreeViewExtensions
{
    /// <summary>
    /// Subscribes to the tree's own generator; each materialized child then gets the same handlers,
    /// so the whole hierarchy is covered as it opens.
    /// </summary>
    public static void FixItemDematerializedBug(this TreeView treeView)
    {
        treeView.ItemContainerGenerator.Dematerialized += OnItemDematerialized;
        treeView.ItemContainerGenerator.Materialized += OnItemMaterialized;
    }

    static void OnItemMaterialized(object sender, ItemContainerEventArgs e)
    {
        // Nested items have their own generators, so handlers are attached per container to reach
        // deeper levels.
        e.Containers.DoNow(c =>
        {
            var treeViewItem = (TreeViewItem) c.ContainerControl;
            treeViewItem.ItemContainerGenerator.Dematerialized += OnItemDematerialized;
            treeViewItem.ItemContainerGenerator.Materialized += OnItemMaterialized;
        });
    }

    static void OnItemDematerialized(object sender, ItemContainerEventArgs e)
    {
        // Handlers are detached before clearing Items so a recycled container carries no
        // subscriptions into its next use.
        e.Containers.DoNow(c =>
        {
            var treeViewItem = (TreeViewItem) c.ContainerControl;
            treeViewItem.ItemContainerGenerator.Dematerialized -= OnItemDematerialized;
            treeViewItem.ItemContainerGenerator.Materialized -= OnItemMaterialized;

            // Clearing Items releases the children of a container that is no longer shown.
            treeViewItem.Items = null;
        });
    }
}
