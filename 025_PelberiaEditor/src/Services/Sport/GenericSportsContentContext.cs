using Pelberia.Data;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Infrastructure.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.Services.Sport
{
    /// <inheritdoc/>
    public class GenericSportsContentContext : SportsContentContextBase
    {
        /// <summary>
        /// Create instances of a generic sports content adapter
        /// </summary>
        public GenericSportsContentContext(string sport)
        {
            Sport = sport;
        }

        /// <inheritdoc/>
        public override string Sport { get; }

        /// <inheritdoc/>
        public override void Enrich(CustomerClipState clip)
        {

        }

        /// <inheritdoc/>
        public override void Setup(CustomerEditState edit, IEnumerable<CustomerClipState> clips)
        {
            //Find the Classic view info, if exists, and replace the generic/basketball view info with it
            if (edit.GetTagOrder() != null && edit.Data.GetTimelineRowsOrder("Classic", null) != null) 
            {
                // The stored tag order is a comma-separated list of row titles, rebuilt into row
                // ids. Both timeline views then get the same order.
                var newGenericOrder = edit.GetTagOrder().Split(',').Select(i => GetNewRowId(i)).ToArray();
                edit.Data.SetTimelineRowsOrder("Classic", null, newGenericOrder);
                edit.Data.SetTimelineRowsOrder("Players", null, newGenericOrder);
            }
        }

        /// <summary>
        /// "Untagged" becomes "&lt;U&gt;Untagged;"; any other title t becomes "&lt;OT&gt;t;;;"
        /// after trimming.
        /// </summary>
        private string GetNewRowId(string rowTitle)
        {
            //Titles are always the same, row ids change due to hash code
            if (rowTitle.Trim() == "Untagged")
            {
                return $"<U>{rowTitle.Trim()};";
            }
            return $"<OT>{rowTitle.Trim()};;;";
        }
    }
}
