using System.Collections.Generic;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;

namespace Pelberia.Client.Controls.Tagging.Hierarchy;

/// <summary>
/// Reads hierarchies and calculated nodes. The node lookups take a hierarchy name and an optional
/// tag name.
/// </summary>
public interface ITagHierarchyRepository
{
    IEnumerable<TagHierarchy> Get();
    /// <summary>Every tag definition (at any depth) of the hierarchy with this id.</summary>
    IEnumerable<TagDefinition> Get(string hierarchyId);
    CalculatedNodeDefinition[] GetCalculatedNodes();
    HierarchyModel GetOrAddSportTagNodeByConvention(string hierarchyName, string tagName);
    HierarchyModel GetTagNodeByConvention(string hierarchyName, string tagName = null);
}
