/*
 * Maps tagging templates and edits to icon resource names, choosing the synergy variants for
 * system templates and for team or live source edits.
 */
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Extensions;
using LanvaLix.Config;
using LanvaLix.Editor;

namespace Pelberia.Editor.ViewModel.Extensions
{
    public static class IconResourceNameExtensions
    {
        public static string GetIconResourceName(this TaggingTemplate template)
        {
            return template.IsSystem ? "TagSynergy" : "Tag";
        }

        public static string GetIconResourceName(this CustomerEditState edit)
        {
            if (edit.Data.EditType == EditType.CustomEdit)
                return "CustomEdit";

            return GetIconResourceNameForSourceEdit(edit);
        }

        private static string GetIconResourceNameForSourceEdit(CustomerEditState edit)
        {
            // && binds tighter than ||, so team source edits always match, while the other source
            // edit type matches only when GetIsLiveGame is true.
            if (edit.Data.EditType == EditType.TeamSourceEdit || 
                edit.Data.EditType == EditType.PelberiaSourceEdit && edit.GetIsLiveGame())
            {
                return "TimelineSynergy";
            }
            return "Timeline";
        }
    }
}
