/*
 * Builds deduplicated event tags from armed sustained labels, either for one tagging canvas or
 * merged across a set of open templates. GetEventTags gathers tag definitions from each armed
 * label's configuration plus activation-linked label tags, expands them, and stamps each with the
 * current user as owner. ResolveFromOpenTemplates calls GetEventTags per template and merges the
 * results. Both paths compare tags with a DistinctTagComparer built from the tag hierarchies of
 * the canvases involved.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Data;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

/// <summary>
/// Resolves event tags from armed sustained labels on one tagging canvas or across all open templates (tag hierarchy).
/// </summary>
public readonly record struct ArmedSustainedLabelTagsResult(
    IReadOnlyList<EventTag>? Tags,
    string? UsedTemplateId);

public static class ArmedSustainedLabelTagResolver
{
    public static List<EventTag> GetEventTags(TaggingCanvasViewModel canvas, IUserContext userContext)
    {
        // A null canvas or user context yields an empty list rather than throwing.
        if (canvas is null || userContext is null)
            return [];

        DistinctTagComparer comparer = CreateDistinctTagComparer(canvas);

        // Each tag definition can expand into several tags through ResolveTags, so duplicates are
        // expected here and are removed by the hierarchy-aware comparer.
        return canvas.ArmedSustainedLabels
            .SelectMany(s => ((IShapeTagConfiguration)s.Configuration).Tags ?? Enumerable.Empty<TagDefinitionViewModel>())
            .Concat(canvas.GetActivationLinkedLabelTagsFromArmedSustainedLabels())
            .SelectMany(t => t.ResolveTags())
            .Select(t => t.GetEventTag(userContext.Current.ToRefModel().ToOwnerRef()))
            .Distinct(comparer)
            .ToList();
    }

    /// <summary>
    /// Uses the first open template that has armed sustained labels and tags; later templates do not overwrite tags
    /// (tags are deduplicated across templates using the open templates’ tag hierarchy).
    /// </summary>
    public static ArmedSustainedLabelTagsResult ResolveFromOpenTemplates(
        IEnumerable<TaggingTemplateViewModel>? openTemplates,
        IUserContext userContext)
    {
        if (openTemplates is null || userContext is null)
            return new ArmedSustainedLabelTagsResult(null, null);

        // The input is materialized once so the comparer and the loop enumerate the same
        // templates.
        List<TaggingTemplateViewModel> templates = openTemplates.ToList();
        if (templates.Count == 0)
            return new ArmedSustainedLabelTagsResult(null, null);

        // The comparer spans every template's hierarchy, not only those that contribute tags.
        DistinctTagComparer comparer = CreateDistinctTagComparer(templates.Select(t => t.TaggingCanvas));

        List<EventTag> aggregated = [];
        string? usedTemplateId = null;

        foreach (TaggingTemplateViewModel template in templates)
        {
            SharedHotkeyTaggingCanvasViewModel canvas = template.TaggingCanvas;
            if (!canvas.ArmedSustainedLabels.Any())
                continue;

            List<EventTag> tags = GetEventTags(canvas, userContext);
            if (tags.Count == 0)
                continue;

            // Only the first contributing template's id is kept: with A having no armed labels, B
            // giving x,y and C giving y,z, the result is x,y,z and B's id.
            usedTemplateId ??= template.TemplateId;

            foreach (EventTag tag in tags)
            {
                // This is a linear search, so the earliest occurrence of an equivalent tag is
                // kept.
                if (!aggregated.Any(existing => comparer.Equals(existing, tag)))
                    aggregated.Add(tag);
            }
        }

        // Null rather than an empty list signals that no template produced tags.
        return new ArmedSustainedLabelTagsResult(
            aggregated.Count > 0 ? aggregated : null,
            usedTemplateId);
    }

    private static DistinctTagComparer CreateDistinctTagComparer(TaggingCanvasViewModel canvas) =>
        CreateDistinctTagComparer(new SingleItemEnumerable<TaggingCanvasViewModel>(canvas));

    /// <summary>
    /// A canvas with a null TaggingHierarchy adds no categories to the comparer.
    /// </summary>
    private static DistinctTagComparer CreateDistinctTagComparer(IEnumerable<TaggingCanvasViewModel> canvases) =>
        new(
            canvases.SelectMany(c =>
                c.TaggingHierarchy?.TagCategories.Select(tc => tc.Model) ??
                Array.Empty<TagHierarchy>()),
            false);
}
