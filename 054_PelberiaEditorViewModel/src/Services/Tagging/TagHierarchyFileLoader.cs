/*
 * Loads tag hierarchies and calculated node definitions from an XML document, taken either from an
 * embedded resource found by partial name or from a given stream. The name-based overload scans
 * the loaded non-dynamic assemblies, opens the first matching resource and passes its stream to
 * the stream overload. That overload turns each root TagHierarchy element into a TagHierarchy,
 * builds its tag tree recursively through GetSubTags, and reads the CalculatedDefinitions element
 * through ParseCalculatedNodes. Missing optional attributes fall back to fixed defaults, and a
 * resource that cannot be found yields two empty arrays.
 */
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

public static partial class TagHierarchyFileLoader
{
    /// <summary>
    /// The match uses Contains, so "Tags.xml" also matches any longer resource name that includes
    /// it. The first assembly in GetAssemblies order with any match wins, and within that assembly
    /// the first matching name wins. Dynamic assemblies are filtered out because they do not
    /// support GetManifestResourceNames.
    /// </summary>
    public static (TagHierarchy[] TagHierarchies, CalculatedNodeDefinition[] CalculatedNodeDefinitions)
        LoadHierarchy(string fileName)
    {
        Assembly assemblyFromResourceName = null!;
        string resourceName = null!;
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies()
           .Where(a => !a.IsDynamic)
           .ToArray();

        foreach (Assembly assembly in assemblies)
        {
            resourceName = assembly.GetManifestResourceNames()
               .FirstOrDefault(x => x.Contains(fileName))!;

            // resourceName is overwritten on every pass, so the assembly is recorded only together
            // with the name that matched it.
            if (resourceName != null)
            {
                assemblyFromResourceName = assembly;
                break;
            }
        }

        // If no assembly matched, empty arrays are returned instead of throwing.
        if (assemblyFromResourceName == null)
        {
            return (new TagHierarchy[0], new CalculatedNodeDefinition[0]);
        }
        else
        {
            // XDocument.Load reads the whole stream and every tag list is materialized, so
            // disposing the stream after the call returns is safe.
            using var stream = assemblyFromResourceName.GetManifestResourceStream(resourceName);

            return LoadHierarchy(stream!);
        }
    }

    /// <summary>
    /// Reads a hierarchy file: each TagHierarchy element of the root is a hierarchy with its tags
    /// nested below it, and the CalculatedDefinitions element holds the calculated nodes.
    /// </summary>
    public static (TagHierarchy[] TagHierarchies, CalculatedNodeDefinition[] CalculatedNodeDefinitions)
        LoadHierarchy(Stream stream)
    {
        var root = XDocument.Load(stream).Root!;

        var hierarchies = root.Elements("TagHierarchy")
           .Select(x =>
            {
                // Id is required, and a missing Id throws here. It is passed down as hierarchyId
                // to every tag in this hierarchy.
                string id = x.Attribute("Id")!.Value;

                return new TagHierarchy(
                    id,
                    x.Attribute("Name")?.Value!,
                    x.Attribute("Group")?.Value!,
                    x.Attribute("Perspective")?.Value!,
                    Convert.ToBoolean(x.Attribute("IsEditable")?.Value ?? "False"))
                {
                    // Convert.ToBoolean accepts only "True" or "False", ignoring case, and throws
                    // FormatException on any other text. IsVisible and ShowHeader default to true
                    // and IsEditable to false. Top-level tags start with a null parent at level 0.
                    PluralName = x.Attribute("PluralName")?.Value!,
                    SingleSelectGroup = x.Attribute("SingleSelectGroup")?.Value!,
                    IsVisible = Convert.ToBoolean(x.Attribute("IsVisible")?.Value ?? "True"),
                    ShowHeader = Convert.ToBoolean(x.Attribute("ShowHeader")?.Value ?? "True"),
                    Tags = GetSubTags(id, x, null!)
                };
            })
           .ToArray();

        // The CalculatedDefinitions element may be absent. In that case ParseCalculatedNodes
        // receives null and returns an empty list.
        return (hierarchies, ParseCalculatedNodes(root.Element("CalculatedDefinitions")!).ToArray());
    }

    private static List<CalculatedNodeDefinition> ParseCalculatedNodes(XElement calculatedDefinitionsRootElement)
    {
        var calculatedNodeDefinitions = new List<CalculatedNodeDefinition>();

        if (calculatedDefinitionsRootElement == null)
        {
            return calculatedNodeDefinitions;
        }

        // Every child element is one definition. Its kind is chosen by the element's local name,
        // and Name, Perspective, index and tooltip are read for every kind.
        foreach (var xElement in calculatedDefinitionsRootElement.Elements())
        {
            string? definitionName = xElement.Attribute("Name")?.Value;
            string? perspective = xElement.Attribute("Perspective")?.Value;
            // The index defaults to 0 and is parsed with the invariant culture. A non-integer
            // value throws.
            int perspectiveNodeIndex = int.Parse(xElement.Attribute("PerspectiveNodeIndex")?.Value ?? "0", CultureInfo.InvariantCulture);
            string? tooltip = xElement.Attribute("PerspectiveNodeTooltip")?.Value;

            string elementName = xElement.Name.LocalName;

            switch (elementName)
            {
                case "SumCalculatedDefinition":

                    var parts = new List<SumNodeDefinitionPart>();

                    // Every child of a sum definition becomes one part. A part with no Multiplier
                    // gets a multiplier of 1.
                    foreach (var xElementPart in xElement.Elements())
                    {
                        parts.Add(new SumNodeDefinitionPart(
                            xElementPart.Attribute("SourceDefinitionId")?.Value,
                            int.Parse(xElementPart.Attribute("Multiplier")?.Value ?? "1", CultureInfo.InvariantCulture)
                        ));
                    }

                    calculatedNodeDefinitions.Add(
                        new SumNodeDefinition(
                            perspectiveNodeIndex,
                            perspective,
                            definitionName,
                            parts.ToArray(),
                            tooltip
                        )
                    );
                    break;

                case "PercentageCalculatedDefinition":
                    // For example, "a, b ,c" becomes ["a","b","c"]. A missing attribute leaves the
                    // array null, not empty.
                    string[]? partDefinitionIds = xElement.Attribute("PartDefinitionIds")?.Value
                        ?.Split(',')
                        .Select(s => s.Trim())
                        .ToArray();

                    string[]? sumDefinitionIds = xElement.Attribute("SumDefinitionIds")?.Value
                        ?.Split(',')
                        .Select(s => s.Trim())
                        .ToArray();

                    calculatedNodeDefinitions.Add(
                        new PercentageNodeDefinition(
                            perspectiveNodeIndex,
                            perspective,
                            definitionName,
                            partDefinitionIds,
                            sumDefinitionIds,
                            tooltip
                        )
                    );
                    break;

                default:
                    // Any unknown element name aborts the whole load.
                    throw new NotSupportedException($"{xElement.Name.LocalName} is not supported in here!");
            }
        }

        return calculatedNodeDefinitions;
    }

    /// <summary>
    /// Every child element, whatever its name, becomes a tag at the given level. Its own Id becomes
    /// the parentId of its children, which sit one level deeper. ToList makes the whole tree be
    /// built immediately.
    /// </summary>
    private static IEnumerable<TagDefinition> GetSubTags(string hierarchyId, XElement xElement, string parentId, ushort level = 0)
    {
        return xElement.Elements()
           .Select(x =>
            {
                // Name is required, but Id is optional. A tag with no Id passes null as parentId
                // to its children.
                string name = x.Attribute("Name")!.Value;
                string? id = x.Attribute("Id")?.Value;

                var tagDefinition = new TagDefinition(id, hierarchyId, parentId, name, level)
                {
                    Tags = GetSubTags(hierarchyId, x, id!, (ushort)(level + 1)),
                    Color = x.Attribute("Color")?.Value ?? "#333333"
                };

                tagDefinition.CompositePerspectiveNode = x.Attribute("CompositePerspectiveNode")?.Value;
                tagDefinition.CustomPerspective = x.Attribute("CustomPerspective")?.Value;
                tagDefinition.CustomPerspectiveNodeName = x.Attribute("CustomPerspectiveNodeName")?.Value;
                // The default here is 100000, while calculated definitions default to 0.
                tagDefinition.PerspectiveNodeIndex = Convert.ToInt32(x.Attribute("PerspectiveNodeIndex")?.Value ?? "100000", CultureInfo.InvariantCulture);
                // FilterIndex falls back to TimelineIndex and then to int.MaxValue. For example,
                // with only TimelineIndex="5", both FilterIndex and TimelineIndex become 5.
                tagDefinition.FilterIndex = Convert.ToInt32(
                    x.Attribute("FilterIndex")?.Value ?? x.Attribute("TimelineIndex")?.Value ?? int.MaxValue.ToString(),
                    CultureInfo.InvariantCulture
                );
                tagDefinition.PerspectiveNodeTooltip = x.Attribute("PerspectiveNodeTooltip")?.Value;
                tagDefinition.CanUserSelect = Convert.ToBoolean(x.Attribute("CanUserSelect")?.Value ?? "True");
                tagDefinition.TimelineIndex = Convert.ToInt32(x.Attribute("TimelineIndex")?.Value ?? "0", CultureInfo.InvariantCulture);
                tagDefinition.IsParentFallBack = Convert.ToBoolean(x.Attribute("IsParentFallBack")?.Value ?? "False");

                // Unlike the Convert calls above, TryParse never throws. A missing or non-numeric
                // value leaves the property unchanged.
                if (int.TryParse(x.Attribute("ButtonNameIndex")?.Value, out int buttonNameIndex))
                {
                    tagDefinition.ButtonNameIndex = buttonNameIndex;
                }

                if (int.TryParse(x.Attribute("EditedButtonNameIndex")?.Value, out int editedButtonNameIndex))
                {
                    tagDefinition.EditedButtonNameIndex = editedButtonNameIndex;
                }

                // A missing or unparsable value makes the tag visible in the perspective.
                if (bool.TryParse(x.Attribute("VisibleInPerspective")?.Value, out bool visibleInPerspective))
                {
                    tagDefinition.VisibleInPerspective = visibleInPerspective;
                }
                else
                {
                    tagDefinition.VisibleInPerspective = true;
                }

                if (bool.TryParse(x.Attribute("VisibleInTimeline")?.Value, out bool visibleInTimeline))
                {
                    tagDefinition.VisibleInTimeline = visibleInTimeline;
                }
                else
                {
                    tagDefinition.VisibleInTimeline = true;
                }

                // No exception is thrown here. Only "true" in any letter case, or a missing
                // attribute, gives true, so a value such as "yes" gives false.
                tagDefinition.IsVisible = "True".Equals(x.Attribute("IsVisible")?.Value ?? "True", StringComparison.OrdinalIgnoreCase);

                // When the attribute is absent or invalid, the property keeps whatever value
                // TagDefinition gives it.
                if (bool.TryParse(x.Attribute("HasMultipleEditableEntries")?.Value, out bool hasMultipleEditableEntries))
                {
                    tagDefinition.HasMultipleEditableEntries = hasMultipleEditableEntries;
                }

                return tagDefinition;
            })
           .ToList();
    }
}
