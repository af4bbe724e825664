/*
 * Upgrades a saved tagging template canvas in place to match the current tag hierarchies.
 * TryMigrate first loads every tag definition from the repository into a field that the fallback
 * mapping reads, so that step only works after TryMigrate has filled it. It then swaps button
 * shapes for manual clip shapes and normalises lead and lag times. Finally it rewrites each text
 * shape's tag list, dropping, recategorising or adding tags by fixed ids and definition flags.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence
{
    using System.Linq;
    using Pelberia.Client.Controls.Tagging.Hierarchy;
    using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
    using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;
    using Pelberia.Client.Skia.Primitives;

    public class TaggingTemplateModelMigrator : ITaggingTemplateModelMigrator
    {
        private readonly ITagHierarchyRepository _tagHierarchyRepository;
        private TagDefinition[] _allTagDefinitions;

        public TaggingTemplateModelMigrator(ITagHierarchyRepository tagHierarchyRepository)
        {
            _tagHierarchyRepository = tagHierarchyRepository;
        }

        public void TryMigrate(VizCanvas2 savedTaggingTemplateModel)
        {
            var tagHierarchies = _tagHierarchyRepository.Get().ToArray();
            _allTagDefinitions = tagHierarchies.SelectMany(h => h.Tags).SelectMany(t => t.GetAllTags()).ToArray();

            // ToList takes a snapshot, because the loop removes and adds shapes on the same
            // collection it walks.
            foreach (var shapeToRemove in savedTaggingTemplateModel.Shapes.OfType<ButtonShape>().ToList())
            {
                ReplaceButtonShapeWithManualClipShape(savedTaggingTemplateModel, shapeToRemove);
            }

            foreach (var shapeWithTags in savedTaggingTemplateModel.Shapes.OfType<BorderedTextShapeInfo>())
            {
                FixLeadAndLagTime(shapeWithTags);
            }

            foreach (var shapeWithTags in savedTaggingTemplateModel.Shapes.OfType<BorderedTextShapeInfo>())
            {
                TryMigrateTransitions(shapeWithTags);
                // A snapshot is needed because the fallback mapping adds tags to this list; tags
                // added here are not visited in this pass.
                foreach (var tag in shapeWithTags.Tags.ToList())
                {
                    TryMovePracticeTeamToTeam(tag);
                    TryMapUnselectableChildToFallback(tag, shapeWithTags);
                }
            }
        }

        private static void TryMigrateTransitions(BorderedTextShapeInfo shapeWithTags)
        {
            // Replaces the list with a filtered copy, so Tags must be settable.
            shapeWithTags.Tags = shapeWithTags.Tags.Where(t => t.Id != "5e456a24cdfb44a81c4b2c19" && t.Id != "5e456a24cdfb44a81c4b2c52").ToList();
            foreach (var tag in shapeWithTags.Tags.ToList())
            {
                if (tag.Id == "5e456a24cdfb44a81c4b2c18")
                {
                    tag.CategoryId = "5e456a28663c6b5fc446a61e";
                }
            }
        }

        private static void ReplaceButtonShapeWithManualClipShape(VizCanvas2 savedTaggingTemplateModel, ButtonShape buttonShape)
        {
            savedTaggingTemplateModel.Shapes.Remove(buttonShape);
            savedTaggingTemplateModel.Shapes.Add(ManualClipShape.CreateFrom(buttonShape));
        }

        /// <summary>
        /// A replay shape with lead 0 and lag 5 becomes 10 and 5; any other shape with 3 and 4
        /// becomes 0 and 0.
        /// </summary>
        private static void FixLeadAndLagTime(BorderedTextShapeInfo shape)
        {
            if (shape.ShapeType == ShapeType.Tds_replay)
            {
                if (shape.LeadTime == 0)
                {
                    shape.LeadTime = 10;
                }

                if (shape.LagTime == 0)
                {
                    shape.LagTime = 2;
                }
            }
            else
            {
                if (shape.LeadTime != 0)
                {
                    shape.LeadTime = 0;
                }

                if (shape.LagTime != 0)
                {
                    shape.LagTime = 0;
                }
            }
        }

        /// <summary>
        /// Acts only on a known, user-unselectable definition when none of its children are already
        /// on the shape. The first child marked IsParentFallBack is added with the parent's
        /// editable sub-text and its own hierarchy id as category. The parent tag stays in the list
        /// but loses its sub-text.
        /// </summary>
        private void TryMapUnselectableChildToFallback(SerializedTagData tag, BorderedTextShapeInfo shapeWithTags)
        {
            var tagDefinition = _allTagDefinitions.FirstOrDefault(td => td.Id == tag.Id);
            if (tagDefinition is null || tagDefinition.CanUserSelect)
            {
                return;
            }

            if (shapeWithTags.Tags.Any(t => tagDefinition.Tags.Any(tc => tc.Id == t.Id)))
            {
                return;
            }

            var tagFallBack = tagDefinition.Tags.FirstOrDefault(tc => tc.IsParentFallBack);
            if (tagFallBack is null)
            {
                return;
            }

            shapeWithTags.Tags.Add(
                new SerializedTagData
                {
                    Id = tagFallBack.Id,
                    EditableSubText = tag.EditableSubText,
                    CategoryId = tagFallBack.HierarchyId,
                });

            tag.EditableSubText = null;
        }

        /// <summary>
        /// Rewrites one fixed category id to another; other ids are left alone.
        /// </summary>
        private void TryMovePracticeTeamToTeam(SerializedTagData tag)
        {
            if (tag.CategoryId == "5e456a27663c6b5fc446a61b")
            {
                tag.CategoryId = "5e456a27663c6b5fc446a61a";
            }
        }
    }
}
