using System;
using System.Collections.Generic;

namespace LanvaLix.Operations.LoggerTraining
{
    /// <inheritdoc />
    public class ComparisonResult : ApiEntity
        {
            /// <summary>
            /// Execution time for comparison
            /// </summary>
            public TimeSpan ExecutionTime { get; set; }
            
            /// <summary>
            /// Comparison Summary
            /// </summary>
            public List<ComparisonSummary> Summary { get; set; }
            
            /// <summary>
            /// Comparison Groups
            /// </summary>
            public List<GroupComparisonItem> GroupItems { get; set; }
            
            /// <summary>
            /// Single summary record
            /// </summary>
            public struct ComparisonSummary
            {
                /// <inheritdoc />
                public ComparisonSummary(string title, object value)
                {
                    // Both properties are set from the arguments. The struct's default value
                    // leaves Title and Value null.
                    Title = title;
                    Value = value;
                }

                /// <summary>
                /// Summary record title
                /// </summary>
                public string Title { get; set; }
                
                /// <summary>
                /// Summary record value  
                /// </summary>
                public object Value { get; set; }

            }
        }
}
