using System.Collections.Generic;

namespace LanvaLix.Basketball.Projections
{
    /// <summary>
    /// One page of projections; TotalRecords gives the full count for paging.
    /// </summary>
    public class PlayerProjectionsResponse
    {
        public List<PlayerProjectionRecord> Result { get; set; }

        /// <summary>
        /// Total available records with given parameters without applied paging.
        /// </summary>
        public int? TotalRecords { get; set; }
    }
}
