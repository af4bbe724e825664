/*
 * Builds the player entries of a tagging canvas menu group. For every tagged shape, each of the
 * shape's player tags is paired with each team tag found on that shape or on its parent shape.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Collections;
using Splat;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging.ContextMenu;

public class TaggingCanvasPlayerTagsGroupMenuItemViewModel : TaggingCanvasTagsGroupMenuItemViewModel
{
    public TaggingCanvasPlayerTagsGroupMenuItemViewModel(TagHierarchyViewModel hierarchy, TaggingCanvasViewModel taggingCanvas) : base(hierarchy, taggingCanvas)
    {
    }

    protected override List<TaggingCanvasTagMenuItemViewModel> GetTagMenuItems()
    {
        var items = new List<TaggingCanvasTagMenuItemViewModel>();

        foreach (var shape in _taggingCanvas.Shapes.Where(s => s.Configuration is IShapeTagConfiguration))
        {
            // A null tag list gives an empty sequence, so such a shape adds nothing.
            var teams = (shape.Configuration as IShapeTagConfiguration)?.Tags ?? Enumerable.Empty<TagDefinitionViewModel>();
            // Team tags are those whose category belongs to the teams single-select group. The
            // result is copied into a list so that the parent's team tags can be appended.
            var myTeam = teams.Where(t => t.Category.Model.SingleSelectGroup == TaggingCanvasHierarchyUpdater.TeamsSelectionGroup).ToList();

            // When the parent shape carries tags, its team tags are added too, so the child's
            // players are also paired with the parent's teams.
            if (shape is IShapeWithParent { Parent.Configuration: IShapeTagConfiguration parentTagConfiguration })
            {
                var parentTags = parentTagConfiguration.Tags ?? Enumerable.Empty<TagDefinitionViewModel>();

                myTeam.AddRange(parentTags.Where(t => t.Category.Model.SingleSelectGroup == TaggingCanvasHierarchyUpdater.TeamsSelectionGroup));
            }

            // Player tags come only from the shape itself. Example: two player tags and teams {A,
            // B} give four entries. With no team tag, each player gets one entry with a null team.
            // Entries from different shapes are not merged.
            foreach (var playerTag in teams.Where(t => t.Category.Model.Name == TaggingCanvasHierarchyUpdater.PlayerKey).ToList())
            {
                foreach (var teamTag in myTeam)
                {
                    items.Add(new TaggingCanvasPlayerTagMenuItemViewModel(playerTag, teamTag));
                }

                if (myTeam.Count == 0)
                {
                    items.Add(new TaggingCanvasPlayerTagMenuItemViewModel(playerTag, null));
                }
            }
        }

        return items;
    }
}
