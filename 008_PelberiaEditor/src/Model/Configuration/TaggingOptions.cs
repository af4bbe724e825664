/*
 * Persists the tagging panel's UI state: which property groups are expanded, the selected tabs,
 * the templates last opened, and stored shape tool settings keyed by shape type and template id.
 * Clone gives the copy new lists built from the original's, when those lists exist. The extension
 * methods read and replace shape tool entries by that key, cloning on the way in and on the way
 * out.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Editor.Model.Model.Configuration;

namespace Pelberia.Editor.Model.Configuration;

public class TaggingOptions : OptionsBase<TaggingOptions>
{
    /// <summary>
    /// Each group expansion flag below defaults to true through DefaultValue plus Populate, so a
    /// stored document lacking a flag opens that group expanded.
    /// </summary>
    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsGeneralGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsCanvasGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsGridGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsTagsGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsPropertiesGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsLinksGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsLinksOptionsGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsVideoGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsImageGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsPositionGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsCurvePointGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsColorGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsTextStyleGroupExpanded { get; set; }

    [DefaultValue(true)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public bool IsOutlineGroupExpanded { get; set; }


    /// <summary>
    /// When missing from JSON, the properties tab falls back to Text and the color tab index below
    /// falls back to 0.
    /// </summary>
    [DefaultValue(TaggingPropertiesTabEnum.Text)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public TaggingPropertiesTabEnum SelectedPropertiesTab { get; set; }

    [DefaultValue(0)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int SelectedTaggingPropertiesColorTab { get; set; }

    /// <summary>
    /// Populate with no DefaultValue attribute leaves this null when absent, so readers must handle
    /// a null list.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public List<OpenedTemplateInfo>? LastOpenedTemplateInfos { get; set; }

    /// <summary>
    /// The extension methods below dereference this list without a null check, so it must be set
    /// before they are called.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public List<TaggingTemplateShapeToolOptions>? TaggingTemplateShapeToolOptionsList { get; set; }

    /// <summary>
    /// These two have no JSON attributes. Null means no choice was stored, which is distinct from
    /// false.
    /// </summary>
    public bool? AddUserTagIsCategoryChecked { get; set; }
    public bool? AddUserTagIsNameChecked { get; set; }

    public override object Clone()
    {
        // The base copy is taken first, then its list properties are replaced with fresh lists.
        var newCopy = (TaggingOptions)base.Clone();

        if (LastOpenedTemplateInfos != null)
        {
            // with {} makes a shallow copy of each element, so the new list holds new elements
            // whose own referenced data is still shared.
            newCopy.LastOpenedTemplateInfos = LastOpenedTemplateInfos.Select(i => i with {}).ToList();
        }

        if (TaggingTemplateShapeToolOptionsList != null)
        {
            // Each entry is cloned through its own Clone, so editing a shape entry on the copy
            // leaves the original's entry unchanged.
            newCopy.TaggingTemplateShapeToolOptionsList = TaggingTemplateShapeToolOptionsList
                .Select(i => (TaggingTemplateShapeToolOptions)i.Clone())
                .ToList();
        }

        return newCopy;
    }
}

public static class TaggingOptionsExtensions
{
    /// <summary>
    /// Upserts by key: finds the first entry whose ShapeType and TemplateId both match, removes it,
    /// then appends a clone of shapeToolOptions stamped with that key. For example, with [A keyed
    /// (s, "t1"), B keyed (s, null)] and a call for (s, "t1"), the list becomes [B, new copy], so
    /// the replaced entry moves to the end.
    /// </summary>
    public static void SetTaggingTemplateShapeToolOptions(this TaggingOptions source, TaggingTemplateShapeToolOptions shapeToolOptions, ShapeType shapeType, string? templateId)
    {
        // TemplateId is compared with string equality, so a null templateId matches only entries
        // whose TemplateId is null.
        var currentShapeOptions = source.TaggingTemplateShapeToolOptionsList!.FirstOrDefault(x => x.ShapeType == shapeType && x.TemplateId == templateId);

        if (currentShapeOptions != null)
        {
            // Only this first match is removed; any further entries with the same key stay in the
            // list.
            source.TaggingTemplateShapeToolOptionsList!.Remove(currentShapeOptions);
        }

        // Storing a clone keeps later changes to the caller's object out of the list. Overwriting
        // ShapeType and TemplateId makes the stored key match the arguments whatever the passed
        // object held.
        var newShapeOptions = (TaggingTemplateShapeToolOptions)shapeToolOptions.Clone();

        newShapeOptions.ShapeType = shapeType;
        newShapeOptions.TemplateId = templateId;

        source.TaggingTemplateShapeToolOptionsList!.Add(newShapeOptions);
    }
    /// <summary>
    /// Returns a clone of the first entry matching both shapeType and templateId, or null if there
    /// is none. Changes to the result persist only when it is passed back to
    /// SetTaggingTemplateShapeToolOptions.
    /// </summary>
    public static TaggingTemplateShapeToolOptions? GetTaggingTemplateShapeToolOptions(this TaggingOptions source, ShapeType shapeType, string? templateId)
    {
        var currentShapeOptions = source.TaggingTemplateShapeToolOptionsList!.FirstOrDefault(x => x.ShapeType == shapeType && x.TemplateId == templateId);

        if (currentShapeOptions != null)
        {
            return (TaggingTemplateShapeToolOptions)currentShapeOptions.Clone();
        }

        return null;
    }
}
