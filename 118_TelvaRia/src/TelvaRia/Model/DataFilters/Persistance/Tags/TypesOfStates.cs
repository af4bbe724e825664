/*
 * Serializable tree for saving tag expressions. A placeholder pairs a name with a root expression,
 * binary nodes join left and right subtrees with a logical operator, and constant leaves hold a
 * tag filter state. Leaves come in two kinds: a data-filter state that wraps a full
 * DataFiltersSelectionState under a filter key, and a customer tag state holding text, a usage
 * percentage and an update time.
 */
using TelvaRia.Model.Reporting;
using TelvaRia.Model.DataFilters.Expressions;
using System;

namespace TelvaRia.Model.DataFilters.Persistance.Tags
{
    public class TagPlaceholderState
    {
        public string Name { get; set; }
        public ExpressionBaseState ReportExpression { get; set; }
    }

    public class ExpressionBaseState
    {
        public bool IsGroup { get; set; }
    }

    public class BinaryExpressionState : ExpressionBaseState
    {
        public LogicalOperator Operator { get; set; }
        public ExpressionBaseState Left { get; set; }
        public ExpressionBaseState Right { get; set; }
    }

    public class ConstantExpressionState : ExpressionBaseState
    {
        /// <summary>
        /// Typed as the interface, so either leaf kind, data-filter or customer tag, can sit here.
        /// </summary>
        public ITagFilterState Value { get; set; }
    }

    public abstract class TagFilterState<TFilterState> : ITagFilterState
    {
        public TFilterState Filter { get; set; }
        /// <summary>The tag placeholder this state was restored into, when there is one.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public TagPlaceholder Tag { get; set; }
    }

    public class PelberiaTagDataFilterState : TagFilterState<Persistance.DataFiltersSelectionState>
    {
        public string FilterKey { get; set; }
    }

    public class CustomerTagDataState
    {
        public string Text { get; set; }
        public double UsagePercentage { get; set; }
        public DateTime Updated { get; set; }
    }

    public class CustomerTagState : TagFilterState<CustomerTagDataState>
    {
    }

}
