using Pelberia.Baseball.Core.Services.CustomDataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Base.Annotations;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common.Notifications.GameCall;
using LanvaLix;
using LanvaLix.Config;
using LanvaLix.Games;
using LanvaLix.MultiGame;
using PelberiaDataService;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.Terminology;
using Pelberia.Extensions.Http.Client;

namespace Pelberia.Baseball.Data.Service
{
    /// <summary>
    /// Pairs the filters for one data source with the server-side expression built from each of
    /// them.
    /// </summary>
    internal sealed class GroupedFilterInfo
    {
        internal GroupedFilterInfo(DataSourceType type, DataFilter[] filters, bool isAdmin)
        {
            DataSourceType = type;
            Filters = filters;
            // Every filter must be a CompositeDataFilter or the cast throws. Only server filters
            // go into an expression, and expressions stay in the same order as Filters.
            Expressions = Filters.Select(v => ((CompositeDataFilter)v).Filters
                    .Where(ff => ff.IsServerFilter)
                    .GetStringExpression(isAdmin))
                .ToList();
        }

        public DataSourceType DataSourceType { get; }

        public List<string> Expressions { get; }

        public IReadOnlyList<DataFilter> Filters { get; }
    }
}
