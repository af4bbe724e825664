/*
 * Full saved report filter: the inherited name, creator and update time, plus GamesFilter criteria
 * and named expressions, both null until set.
 */
using System;
using System.Collections.Generic;

namespace TelvaRia.Model.Legacy.DataFilters.Persistance
{
    public class SerializableReportFilter : SerializableReportFilterInfo
    {
        public GamesFilter Filter { get; set; }
        public List<ExpressionPlaceholder> Expressions { get; set; }

        public SerializableReportFilter(string name, DateTime updatedOn, string createdBy) : base(name, updatedOn, createdBy) { }
    }
}
