/*
 * Mutable holder for one tag's text, whether it is a sub-tag, and its node and hierarchy
 * identifiers.
 */
namespace Pelberia.Client.Skia.ViewModels;

public class TagData
{
    public bool IsSubTag { get; set; }
    public string Tag {get; set; }
    public string NodeId { get; set; }
    public string HierarchyId { get; set; }
}
