/*
 * Holds a hierarchy id and a single node, where each node links upward to its parent rather than
 * down to children.
 */
namespace Pelberia.Client.Controls.Tagging.Hierarchy;

public class HierarchyModel
{
    public string? HierarchyId { get; set; }
    public HierarchyNodeModel? Node { get; set; }

    public class HierarchyNodeModel
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public HierarchyNodeModel? Parent { get; set; }
    }
}
