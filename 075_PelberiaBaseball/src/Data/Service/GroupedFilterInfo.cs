/*
 * Groups an array of data filters with their data source type and precomputes one server-side
 * expression string per filter. Only sub-filters flagged IsServerFilter contribute to each
 * expression, and the admin flag is passed to GetStringExpression.
 */
using Pelberia.Baseball.Core.Services.CustomDataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using LanvaLix;
using LanvaLix.Config;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.Persistance;

namespace Pelberia.Baseball.Data.Service
{
    internal sealed class GroupedFilterInfo
    {
        internal GroupedFilterInfo(DataSourceType type, DataFilter[] filters, bool isAdmin)
        {
            DataSourceType = type;
            Filters = filters;
            // Expressions[i] is built from Filters[i] in the same order, and a filter with no
            // server sub-filters still gets an entry.
            Expressions = Filters.Select(v => v.Filters
                    .Where(ff => ff.IsServerFilter)
                    .GetStringExpression(isAdmin))
                .ToList();
        }

        public DataSourceType DataSourceType { get; }

        public List<string> Expressions { get; }

        public IReadOnlyList<DataFilter> Filters { get; }
    }
}
