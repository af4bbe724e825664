/*
 * Turns a list of expression view models into one line of text by visiting it. A simple expression
 * writes its filter's summary. A composite wraps its children in parentheses. Each item after the
 * first in a list is preceded by its own operator. For summaries "x" and "y" with y's operator
 * And, the result is "x And y". Nested, it gives "(x And y)".
 */
using System.Collections.Generic;
using System.Text;

namespace TelvaRia.Core.ViewModels.Tags.ExpressionBuilder
{
    public class StringExpressionViewModelBuilder : ExpressionViewModelVisitor, IExpressionViewModelBuilder
    {
        /// <summary>
        /// Collects the text across the whole visit, including nested composites.
        /// </summary>
        private StringBuilder _expressionStringBuilder = new();
        
        public string Build(IReadOnlyCollection<ExpressionViewModelBase> expressions)
        {
            Visit(expressions);
            return _expressionStringBuilder.ToString();
        }
        
        protected override void BeforeVisitExpression(ExpressionViewModelBase expression, int index)
        {
            // The item at index 0 gets no leading operator, so every list starts with its first
            // term.
            if (index > 0)
                _expressionStringBuilder.Append($" {expression.Operator} ");
        }

        protected override void VisitSimpleExpression(SimpleExpressionViewModel expression)
        {
            _expressionStringBuilder.Append(expression.Filter.Summary);
        }

        protected override void VisitCompositeExpression(CompositeExpressionViewModel expression)
        {
            // The parentheses keep a composite's children grouped as one term within the outer
            // list.
            _expressionStringBuilder.Append("(");
            Visit(expression.Children);
            _expressionStringBuilder.Append(")");
        }
    }
}
