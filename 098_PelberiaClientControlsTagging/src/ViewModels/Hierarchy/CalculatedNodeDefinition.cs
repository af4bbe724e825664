/*
 * Immutable descriptions of calculated hierarchy nodes. A shared abstract base holds the
 * perspective node index, perspective, name and tooltip. One subclass adds two arrays of node ids,
 * and another adds an array of weighted source parts. The constructors fix every value, and arrays
 * are kept by reference, not copied.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy
{
    public abstract class CalculatedNodeDefinition
    {
        public int PerspectiveNodeIndex { get; }

        public string Perspective { get; }

        public string Name { get; }

        public string Tooltip { get; }

        protected CalculatedNodeDefinition(int perspectiveNodeIndex, string perspective, string name, string tooltip)
        {
            PerspectiveNodeIndex = perspectiveNodeIndex;
            Perspective = perspective;
            Name = name;
            Tooltip = tooltip;
        }
    }

    public class PercentageNodeDefinition : CalculatedNodeDefinition
    {
        /// <summary>
        /// Stored as passed. Null, empty or duplicate ids are not checked here.
        /// </summary>
        public string[] PartNodeIds { get; }

        /// <summary>
        /// Same as PartNodeIds: no null, empty or duplicate check on the array.
        /// </summary>
        public string[] SumNodeIds { get; }

        public PercentageNodeDefinition(int perspectiveNodeIndex, string perspective, string name, string[] partNodeIds,
            string[] sumNodeIds, string tooltip)
            : base(perspectiveNodeIndex, perspective, name, tooltip)
        {
            PartNodeIds = partNodeIds;
            SumNodeIds = sumNodeIds;
        }
    }

    public class SumNodeDefinition : CalculatedNodeDefinition
    {
        public SumNodeDefinitionPart[] SumParts { get; }

        public SumNodeDefinition(int perspectiveNodeIndex, string perspective, string name, SumNodeDefinitionPart[] sumParts,
            string tooltip)
            : base(perspectiveNodeIndex, perspective, name, tooltip)
        {
            SumParts = sumParts;
        }
    }
    
    /// <summary>
    /// Pairs a source tag definition id with an integer weight, both set once in the constructor.
    /// </summary>
    public class SumNodeDefinitionPart
    {
        public string SourceTagDefinitionId { get; }

        /// <summary>
        /// A plain int with no range check, so zero or negative weights are accepted.
        /// </summary>
        public int Multiplier { get; }

        public SumNodeDefinitionPart(string sourceTagDefinitionId, int multiplier)
        {
            SourceTagDefinitionId = sourceTagDefinitionId;
            Multiplier = multiplier;
        }
    }
}
