using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Matrix;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;
using LanvaLix.Sport;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives
{
    /// <summary>
    /// Builds the matrix perspectives in a fixed order: the optional total, then All, then one
    /// perspective per distinct hierarchy Perspective value.
    /// </summary>
    public class GenericTagHierarchyMatrixPerspectivesProvider : IMatrixPerspectivesProvider
    {
        protected readonly TagHierarchy[] _allHierarchies;
        protected readonly CalculatedNodeDefinition[] _allCalculatedNodes;
        private readonly GenericTagHierarchyDefaultPerspectiveType _defaultPerspectiveType;
        protected readonly GameRef _gameData;

        public GenericTagHierarchyMatrixPerspectivesProvider(
            TagHierarchy[] allHierarchies,
            CalculatedNodeDefinition[] allCalculatedNodes,
            GenericTagHierarchyDefaultPerspectiveType defaultPerspectiveType,
            GameRef gameRef
        )
        {
            _allHierarchies = allHierarchies;
            _defaultPerspectiveType = defaultPerspectiveType;
            _allCalculatedNodes = allCalculatedNodes;
            _gameData = gameRef;
        }

        public virtual IEnumerable<MatrixEditBasePerspective> GetPerspective(DefaultMemberPerspective defaultMemberPerspective)
        {
            var perspectives = new List<MatrixEditBasePerspective>();
            // Unknown is excluded here because GetDefaultMember throws for any value other than
            // Column or Row.
            if (defaultMemberPerspective != DefaultMemberPerspective.Unknown)
            {
                var defaultMember = GetDefaultMember(defaultMemberPerspective);
                // Empty hierarchies are passed, so under FromHierarchyDefinition this is never a
                // default. Under AllvsAll it is not a default either, since its title is "Columns"
                // or "Rows" rather than "All".
                perspectives.Add(new MatrixEditTotalTagPerspective(defaultMember, GetIsDefaultPerspectiveRow(Enumerable.Empty<TagHierarchy>(), defaultMember), GetIsDefaultPerspectiveColumn(Enumerable.Empty<TagHierarchy>(), defaultMember)));
            }

            // The All tags perspective is always created
            perspectives.Add(new MatrixEditAllTagsHierarchyPerspective(_allHierarchies, GetIsDefaultPerspectiveRow(Enumerable.Empty<TagHierarchy>(), "All"), GetIsDefaultPerspectiveColumn(Enumerable.Empty<TagHierarchy>(), "All")));

            // Custom-perspective tags are gathered across all hierarchies. A tag therefore joins a
            // perspective even when its own hierarchy belongs to another perspective.
            var allTagDefinitionsWithCustomPerspectives = _allHierarchies
                                                          .Flatten()
                                                          .Where(k => !string.IsNullOrWhiteSpace(k.CustomPerspective))
                                                          .ToList();

            // Hierarchies with a null or blank Perspective get no perspective of their own.
            // Grouping uses the exact string, so values differing in case or spacing form separate
            // perspectives. Groups follow the order of first appearance.
            perspectives.AddRange(_allHierarchies.Where(k => !string.IsNullOrWhiteSpace(k.Perspective))
                                                 .GroupBy(k => k.Perspective)
                                                 .Select(k =>
                                                 {
                                                     var perspectiveHierarchies = k.ToArray();
                                                     // A CustomPerspective that matches no hierarchy
                                                     // Perspective is never shown.
                                                     var perspectiveTags = allTagDefinitionsWithCustomPerspectives.Where(t => t.CustomPerspective == k.Key).ToArray();
                                                     var isRowSelectedByDefault = GetIsDefaultPerspectiveRow(k, k.Key);
                                                     var isColumnSelectedByDefault = GetIsDefaultPerspectiveColumn(k, k.Key);
                                                     // Only the first hierarchy in the group that has an
                                                     // index counts. When none has one, int.MaxValue
                                                     // stands for "no index".
                                                     var perspectiveIndex = k.FirstOrDefault(h => h.PerspectiveIndex.HasValue)?.PerspectiveIndex ?? int.MaxValue;

                                                     // Calculated nodes whose Perspective matches no
                                                     // hierarchy group are dropped.
                                                     var perspectiveCalculatedNodes = _allCalculatedNodes.Where(n => n.Perspective == k.Key).ToArray();

                                                     return CreatePerspective(
                                                         k.Key,
                                                         perspectiveHierarchies,
                                                         perspectiveTags,
                                                         isRowSelectedByDefault,
                                                         isColumnSelectedByDefault,
                                                         perspectiveIndex,
                                                         perspectiveCalculatedNodes
                                                     );
                                                 }));
            return perspectives;
        }

        private static string GetDefaultMember(DefaultMemberPerspective defaultMemberPerspective)
        {
            return defaultMemberPerspective switch
            {
                DefaultMemberPerspective.Column => "Columns",
                DefaultMemberPerspective.Row => "Rows",
                _ => throw new ArgumentOutOfRangeException(nameof(defaultMemberPerspective), defaultMemberPerspective, null)
            };
        }

        /// <summary>
        /// Any default type other than the two handled throws. This method and
        /// GetIsDefaultPerspectiveColumn must be kept in step.
        /// </summary>
        protected bool GetIsDefaultPerspectiveRow(IEnumerable<TagHierarchy> perspectiveHierarchies, string perspectiveTitle)
        {
            switch (_defaultPerspectiveType)
            {
                case GenericTagHierarchyDefaultPerspectiveType.FromHierarchyDefinition:
                    return perspectiveHierarchies.Any(k => k.IsDefaultPerspectiveRow);
                case GenericTagHierarchyDefaultPerspectiveType.AllvsAll:
                    return perspectiveTitle == "All";
                default:
                    throw new NotImplementedException();
            }
        }

        protected bool GetIsDefaultPerspectiveColumn(IEnumerable<TagHierarchy> perspectiveHierarchies, string perspectiveTitle)
        {
            switch (_defaultPerspectiveType)
            {
                case GenericTagHierarchyDefaultPerspectiveType.FromHierarchyDefinition:
                    return perspectiveHierarchies.Any(k => k.IsDefaultPerspectiveColumn);
                case GenericTagHierarchyDefaultPerspectiveType.AllvsAll:
                    return perspectiveTitle == "All";
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// This is the override point for derived providers. The full hierarchy set is passed along
        /// with the perspective's own hierarchies.
        /// </summary>
        protected virtual MatrixEditGenericTagHierarchyPerspective CreatePerspective(
            string title,
            TagHierarchy[] perspectiveHierarchies,
            TagDefinition[] tagDefinitions,
            bool isRowSelectedByDefault,
            bool isColumnSelectedByDefault,
            int index,
            CalculatedNodeDefinition[] perspectiveCalculatedNodes
        )
        {
            return new MatrixEditGenericTagHierarchyPerspective(
                title,
                perspectiveHierarchies,
                _allHierarchies,
                tagDefinitions,
                isRowSelectedByDefault,
                isColumnSelectedByDefault,
                index,
                perspectiveCalculatedNodes,
                _gameData);
        }
    }
}
