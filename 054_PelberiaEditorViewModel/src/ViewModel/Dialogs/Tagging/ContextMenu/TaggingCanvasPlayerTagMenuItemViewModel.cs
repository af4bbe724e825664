/*
 * Represents a player tag in the tagging canvas menu, optionally paired with a team tag. The
 * display text joins the team and player names, and the same pair of tag copies is produced
 * whether tags are being added or removed.
 */
using SkiaSharp;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging.ContextMenu;

public class TaggingCanvasPlayerTagMenuItemViewModel : TaggingCanvasTagMenuItemViewModel
{
    public TaggingCanvasPlayerTagMenuItemViewModel(
        TagDefinitionViewModel playerTagDefinition,
        TagDefinitionViewModel teamTagDefinition) : base(playerTagDefinition, null)
    {
        TeamTagDefinition = teamTagDefinition;
    }

    public TagDefinitionViewModel TeamTagDefinition { get; }

    protected override string InitializeDisplayText()
    {
        // Without a team, only the player name is shown, or empty text when that name is null;
        // with a team "Red" and a player "Ann" the text is "Red > Ann".
        if (TeamTagDefinition == null)
        {
            return TagDefinition.Name ?? "";
        }

        return $"{TeamTagDefinition.Name} > {TagDefinition.Name}";
    }

    /// <summary>
    /// Removal returns the same tags that adding would, so unchecking a player item removes both
    /// the player tag and its team tag.
    /// </summary>
    public override List<TagDefinitionViewModel> GetTagsToRemove()
    {
        return GetTagsToAdd();
    }

    public override List<TagDefinitionViewModel> GetTagsToAdd()
    {
        // New TagDefinitionViewModel instances are built from the definitions instead of returning
        // them, player first and then team.
        var tagsToAdd = new List<TagDefinitionViewModel>
        {
            new(TagDefinition)
        };

        if (TeamTagDefinition != null)
        {
            tagsToAdd.Add(new TagDefinitionViewModel(TeamTagDefinition));
        }

        return tagsToAdd;
    }
}
