/*
 * A named report with a description, a list of definitions, an assigned scope string and a flag
 * that turns paging off.
 */
using System.Collections.Generic;

namespace LanvaLix.Reporting
{
    public class Report : ApiEntity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public List<ReportDefinition> Definitions { get; set; }
        
        public string AssignedScope { get; set; }

        public bool NoPaging { get; set; }
    }
}
