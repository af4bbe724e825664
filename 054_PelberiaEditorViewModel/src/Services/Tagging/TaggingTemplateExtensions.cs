/*
 * Maps stored tagging templates to TaggingTemplateRef and picks which info bubble a template
 * reference shows.
 */
using Pelberia.Editor.Model.Configuration;
using LanvaLix.Config;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

public static class TaggingTemplateExtensions
{
    private const string SynergyPresetRosterTitle = "Synergy Preset: Roster";
    private const string SynergyPresetPossessionsTitle = "Synergy Preset: Possessions";
    private const string SynergyPresetPracticeTitle = "Synergy Preset: Practice";


    public static TaggingTemplateRef ToTemplateRef(this TaggingTemplate template)
    {
        // Every field is copied one to one, with UserOwner becoming Owner.
        var templateRef = new TaggingTemplateRef();

        templateRef.Id = template.Id;
        templateRef.Iid = template.Iid;
        templateRef.Owner = template.UserOwner;
        templateRef.Title = template.Title;
        templateRef.Updated = template.Updated;
        templateRef.Created = template.Created;
        templateRef.IsSystem = template.IsSystem;

        return templateRef;
    }

    /// <summary>
    /// Only system templates can get a preset kind. The title must equal one of the three constants
    /// exactly, compared ordinally and case-sensitively. A user template with a matching title, or
    /// any template with another title, gives None.
    /// </summary>
    public static InfoDialogKind GetInfoBubbleKind(this TaggingTemplateRef source)
    {
        if (source.IsSystem)
        {
            if (source.Title == SynergyPresetRosterTitle)
                return InfoDialogKind.TaggingTemplateSynergyPresetRoster;
            if (source.Title == SynergyPresetPossessionsTitle)
                return InfoDialogKind.TaggingTemplateSynergyPresetPossessions;
            if (source.Title == SynergyPresetPracticeTitle)
                return InfoDialogKind.TaggingTemplateSynergyPresetPractice;
        }

        return InfoDialogKind.None;
    }
}
