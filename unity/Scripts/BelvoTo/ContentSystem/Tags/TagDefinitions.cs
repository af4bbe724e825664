using System.Collections.Generic;
using System.Linq;
using BelvoTo.InternalBackend;

namespace BelvoTo.ContentSystem.Tags
{
    /// <summary>
    /// The app's own tags on workspace files ("|sxr|…"), which say what kind of space or content a
    /// file is; users never see or search them.
    /// </summary>
    public static class TagDefinitions
    {
        public const string InternalPrefix = "|sxr|";
        public const string TrainingSpace = "|sxr|workspacetraining";
        public const string FeaturedSpace = "|sxr|workspacefeatured";
        public const string TemplateSpace = "|sxr|templatespace";
        public const string DemoSpace = "|sxr|demospace";
        public const string ProcedureSpace = "|sxr|procedurespace";
        public const string FavoriteSpace = ContentSpaceManager.FavoriteTag;
        public const string QuickArSpace = "|sxr|quickar";
        public const string ScannedSpace = "|sxr|scannedspace";

        /// <summary>The kinds of ready-made spaces shown apart from the user's own saved ones, each under its own headline.</summary>
        public static List<string> DemoViewSpaces => new List<string> { TemplateSpace, DemoSpace };

        /// <summary>Ready-made spaces (templates and demos), which the training and featured lists, requiring their own tags, leave out.</summary>
        public static List<string> TemplateLikeSpaces => new List<string> { TemplateSpace, DemoSpace };

        /// <summary>What the list of saved spaces leaves out: the template-like ones and the favourites, which have their own list.</summary>
        public static List<string> CommonExcludesPlusFavorites => TemplateLikeSpaces.Append(FavoriteSpace).ToList();

        /// <summary>Spaces placed over the real surroundings by a quick AR placement.</summary>
        public static List<string> ContainsARTags => new List<string> { QuickArSpace };

        /// <summary>Spaces tied to a physical place (scanned or placed in AR).</summary>
        public static List<string> ContainsPhysicalTags => new List<string> { ScannedSpace, QuickArSpace };

        public static string GetTemplateDisplayName(string templateTag)
        {
            switch (templateTag)
            {
                case TemplateSpace:
                    return "Templates";
                case DemoSpace:
                    return "Demo spaces";
                case TrainingSpace:
                    return "Training spaces";
                case FeaturedSpace:
                    return "Featured";
                default:
                    return templateTag.StartsWith(InternalPrefix) ? templateTag.Substring(InternalPrefix.Length) : templateTag;
            }
        }

        public static bool IsTrainingSpace(BackendFileInfo fileInfo) => fileInfo?.tags != null && fileInfo.tags.Contains(TrainingSpace);

        /// <summary>Whether the tag is one of the app's own (kept out of what users see and search).</summary>
        public static bool IsValidInternalTag(string tag) => tag != null && tag.StartsWith(InternalPrefix) && tag.Length > InternalPrefix.Length;
    }
}
