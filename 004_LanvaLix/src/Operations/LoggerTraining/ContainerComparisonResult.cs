using System.Collections.Generic;

namespace LanvaLix.Operations.LoggerTraining
{
    /// <summary>
    /// Container Comparison Data model.
    /// Contains property comparison results for one object, e.g. Game Or Inning.
    /// </summary>
    public class ContainerComparisonResult
    {
        /// <summary>
        /// Container identifier, i.e. game id
        /// </summary>
        public string ContainerId { get; set; }
        
        /// <summary>
        /// List of property comparison descriptors
        /// </summary>
        public List<ItemComparisonResult> Items { get; set; }
    }
}
