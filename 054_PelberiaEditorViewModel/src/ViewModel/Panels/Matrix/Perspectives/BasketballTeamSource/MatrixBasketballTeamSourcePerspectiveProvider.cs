/*
 * Adds basketball box-score statistics to the matrix view. The provider swaps in
 * MatrixBasketballBoxScorePerspective for the perspective titled "Box Score" and leaves every
 * other title to the base provider. That perspective takes the base node list and adds two
 * computed columns: effective field goal percentage right after the "3P%" column, and points per
 * possession at the end. Both columns compute their value from the non-user tags handed to
 * GetVisualCount. Both are disabled by default and left out of the total row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;
using TagHierarchy = Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagHierarchy;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.BasketballTeamSource
{
    internal class MatrixBasketballTeamSourcePerspectiveProvider : GenericTagHierarchyMatrixPerspectivesProvider
    {
        public MatrixBasketballTeamSourcePerspectiveProvider(TagHierarchy[] allHierarchies, CalculatedNodeDefinition[] allCalculatedNodes, GenericTagHierarchyDefaultPerspectiveType defaultPerspectiveType, GameRef gameRef)
            : base(allHierarchies, allCalculatedNodes, defaultPerspectiveType, gameRef)
        {
        }

        protected override MatrixEditGenericTagHierarchyPerspective CreatePerspective(
            string title,
            TagHierarchy[] perspectiveHierarchies,
            TagDefinition[] tagDefinitions,
            bool isRowSelectedByDefault,
            bool isColumnSelectedByDefault,
            int index,
            CalculatedNodeDefinition[] perspectiveCalculatedNodes)
        {
            // Matching is an exact, case-sensitive comparison on the title string.
            if (title == "Box Score")
            {
                return new MatrixBasketballBoxScorePerspective(title,
                    perspectiveHierarchies,
                    perspectiveCalculatedNodes,
                    _allHierarchies,
                    tagDefinitions,
                    isRowSelectedByDefault,
                    isColumnSelectedByDefault,
                    index,
                    _gameData);
            }
            else
            {
                return base.CreatePerspective(title, perspectiveHierarchies, tagDefinitions, isRowSelectedByDefault, isColumnSelectedByDefault, index, perspectiveCalculatedNodes);
            }
        }
    }
    public class MatrixBasketballBoxScorePerspective : MatrixEditGenericTagHierarchyPerspective
    {
        public MatrixBasketballBoxScorePerspective(string title, TagHierarchy[] perspectiveHierarchies, 
            CalculatedNodeDefinition[] perspectiveCalculatedNodes, TagHierarchy[] allHierarchies, 
            TagDefinition[] tagDefinitionsWithCustomPerspective, bool isRowSelectedByDefault, bool isColumnSelectedByDefault, 
            int index, GameRef gameData) 
            : base(title, perspectiveHierarchies, allHierarchies, 
                tagDefinitionsWithCustomPerspective, isRowSelectedByDefault, isColumnSelectedByDefault, index, perspectiveCalculatedNodes, gameData)
        {
        }

        public override IEnumerable<MatrixEditTagPerspectiveNode> GetPerspectiveNodes(IEnumerable<EditorClip> clips, bool includeTotal)
        {
            var nodes = base.GetPerspectiveNodes(clips, includeTotal).ToList();

            var threePointPctNode = nodes.FirstOrDefault(n => n.Header == "3P%");
            
            // With nodes [A, 3P%, B] the EFG% node lands at index 2, straight after 3P%; without a
            // 3P% node it goes before the last node.
            var insertIndex = threePointPctNode != null ? nodes.IndexOf(threePointPctNode) + 1 : nodes.Count - 1;
            
            nodes.Insert(insertIndex, new MatrixBasketballEFGPPerspectiveNode());
            
            // PPP is appended after the insert, so it is the final column.
            nodes.Add(new MatrixBasketballPPPPerspectiveNode());
            
            return nodes;
        }
    }

    public class MatrixBasketballEFGPPerspectiveNode : MatrixEditTagOrderedPerspectiveNode, IMatrixTagPerspectiveNodeWithCustomCounting
    {
        /// <summary>
        /// Union of the two IDs counted as fieldGoalsMade and the two attempt IDs in
        /// _denominatorNodeIds; IsTagIncludedInThisNode accepts only non-user tags with one of
        /// these.
        /// </summary>
        private HashSet<string> _allUsedDefinitionsIds = new HashSet<string>()
        {
            "5e456a24cdfb44a81c4b2c3f",
            "5e456a24cdfb44a81c4b2c42",
            "5e456a24cdfb44a81c4b2c3d",
            "5e456a24cdfb44a81c4b2c40"
        };

        /// <summary>
        /// Tags with these IDs make up totalFGAttempts, the divisor in GetVisualCount.
        /// </summary>
        private HashSet<string> _denominatorNodeIds = new HashSet<string>()
        {
            "5e456a24cdfb44a81c4b2c3d",
            "5e456a24cdfb44a81c4b2c40"
        };
        public MatrixBasketballEFGPPerspectiveNode() 
            : base("EFG%", 
                87.ToString("D5"), false, "Effective Field Goal Percentage") 
        {
        }

        public bool DisplayClipsCountTooltip => false;
        
        /// <summary>
        /// Computes (fieldGoalsMade + 0.5 × threePointersMade) / totalFGAttempts × 100 over
        /// non-user tags, rounded to one decimal. Tags counted as threePointersMade are also
        /// counted in fieldGoalsMade. For example, 10 attempt tags and 5 made tags, 2 of them
        /// three-pointers, give (5 + 1) / 10 × 100 = 60.0. With no attempt tags it returns null,
        /// which FormatAsString shows as an empty cell.
        /// </summary>
        public decimal? GetVisualCount(IEnumerable<EventTag> tags)
        {
            var tagsArray = tags
                .Where(t => !t.IsUserTag)
                .ToArray();

            var totalFGAttempts = tagsArray.Count(t => _denominatorNodeIds.Contains(t.NodeId));

            if (totalFGAttempts <= 0)
            {
                return null;
            }

            var fieldGoalsMade = tagsArray.Count(t => t.NodeId == "5e456a24cdfb44a81c4b2c3f" || t.NodeId == "5e456a24cdfb44a81c4b2c42");
            var threePointersMade = tagsArray.Count(t => t.NodeId == "5e456a24cdfb44a81c4b2c42");

            // The 0.5 factor makes the arithmetic double, so the division is not integer division.
            return (decimal)Math.Round((fieldGoalsMade + 0.5 * threePointersMade) / totalFGAttempts * 100, 1);
        }

        public override bool IsTagIncludedInThisNode(EventTag tag)
        {
            return !tag.IsUserTag && _allUsedDefinitionsIds.Contains(tag.NodeId);
        }

        /// <summary>
        /// Values of 100 or more show without decimals and smaller values with one, so 60.04 reads
        /// 60.0 and 100 reads 100; null shows as empty.
        /// </summary>
        public override string FormatAsString(decimal? value)
        {
            string stringValue;
            if (value.HasValue)
            {
                if (value >= 100)
                {
                    stringValue = $"{value:0}";
                }
                else
                {
                    stringValue = $"{value:0.0}";
                }
            }
            else
            {
                stringValue = string.Empty;
            }
            return stringValue;
        }

        public override bool IsEnabled { get; protected set; } = false;

        public override bool IsIgnoredInTotalRow => true;
    }

    public class MatrixBasketballPPPPerspectiveNode : MatrixEditTagOrderedPerspectiveNode, IMatrixTagPerspectiveNodeWithCustomCounting
    {
        /// <summary>
        /// In PointsNodeIds order, tags with these IDs are worth 1, 2 and 3 points in
        /// GetVisualCount; GetDistinctClipCount also counts them as the fallback possession count.
        /// </summary>
        private static readonly HashSet<string> PointsNodeIds = new HashSet<string>
        {
            "5e456a24cdfb44a81c4b2c45", "5e456a24cdfb44a81c4b2c3f", "5e456a24cdfb44a81c4b2c42"
        };

        public MatrixBasketballPPPPerspectiveNode()
            : base("PPP",
                (-15).ToString("D5"), false, "Points Per Possession")
        {
            ColumnWidth = Client.Controls.Timeline.Style.Sizing.Matrix.ColumnMediumWidth;
        }

        public bool DisplayClipsCountTooltip => false;
        
        /// <summary>
        /// Sums 1, 2 or 3 points per tag by its PointsNodeIds position, divides by the possession
        /// count from GetDistinctClipCount and rounds to two decimals. For instance, one 1-point
        /// tag, two 2-point tags and one 3-point tag over 3 distinct events give 8 / 3 = 2.67. No
        /// possessions yields null.
        /// </summary>
        public decimal? GetVisualCount(IEnumerable<EventTag> tags)
        {
            var filteredPointsTags = tags
                .Where(t => !t.IsUserTag)
                .ToList();

            var possessionCount = GetDistinctClipCount(filteredPointsTags);

            if (possessionCount <= 0)
            {
                return null;
            }

            return Math.Round((decimal)(filteredPointsTags.Count(t => t.NodeId == "5e456a24cdfb44a81c4b2c45") +
                                        filteredPointsTags.Count(t => t.NodeId == "5e456a24cdfb44a81c4b2c3f") * 2 +
                                        filteredPointsTags.Count(t => t.NodeId == "5e456a24cdfb44a81c4b2c42") * 3) / possessionCount, 2);
        }

        /// <summary>
        /// Every tag is accepted here, unlike the EFG% node; user tags are dropped inside
        /// GetVisualCount instead.
        /// </summary>
        public override bool IsTagIncludedInThisNode(EventTag tag)
        {
            return true;
        }

        public override string FormatAsString(decimal? value)
        {
            // Only positive values are shown, with two decimals, so a zero rate renders as an
            // empty cell just like null.
            return value is > 0 ? $"{value:0.00}" : string.Empty;
        }

        public override bool IsEnabled { get; protected set; } = false;

        public override bool IsIgnoredInTotalRow => true;

        /// <summary>
        /// Each tag keys to its event's Id; when that is null, it uses the event's Iid as invariant
        /// text if the Iid is non-zero. Blank keys are dropped and the rest are counted once each
        /// with ordinal comparison. When no tag yields a key, the count falls back to the number of
        /// scoring tags, so one 2-point and one 3-point tag without events count as 2 possessions.
        /// </summary>
        private static int GetDistinctClipCount(IEnumerable<EventTag> tags)
        {
            var tagList = tags as IList<EventTag> ?? tags.ToList();

            var distinctUsedEvents = tagList
                .Select(t => t.Event?.Id ?? ((t.Event?.Iid ?? 0) is var iid && iid != 0 ? iid.ToString(System.Globalization.CultureInfo.InvariantCulture) : null))
                .Where(k => !string.IsNullOrWhiteSpace(k))
                .Distinct(StringComparer.Ordinal)
                .ToList();

            return distinctUsedEvents.Count > 0
                ? distinctUsedEvents.Count
                : tagList.Count(t => PointsNodeIds.Contains(t.NodeId));
        }
    }
}
