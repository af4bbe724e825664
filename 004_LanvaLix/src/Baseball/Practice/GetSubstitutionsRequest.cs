using System.Collections.Generic;
using LanvaLix.Baseball.Consolidated.Source;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// The body of a request for the substitutions of practice sessions, with its paging.
    /// </summary>
    public class GetSubstitutionsRequest
    {
        public IEnumerable<string> SessionIds { get; set; }
        public Datasource Datasource { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
    }
}
