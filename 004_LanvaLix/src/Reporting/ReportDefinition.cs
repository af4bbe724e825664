/*
 * Describes one report query by id, name, description, root collection and definition text, with a
 * map from string keys to parameter descriptors and flags for primary, disk use and grouped
 * results.
 */
using System.Collections.Generic;

namespace LanvaLix.Reporting
{
    public class ReportDefinition
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
        
        public string RootCollection { get; set; }

        public string Definition { get; set; }

        public Dictionary<string, ReportParameterDescriptor> ParameterMap { get; set; }
        
        public bool IsPrimary { get; set; }
        
        public bool AllowDiskUse { get; set; }
        
        public bool HasGroupedResults { get; set; }
    }
}
