using System;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    internal sealed class BatArmExpressionConverter
        : IDataFilterExpressionConverter<BatArmFilter, DataFilterStringExpression>
    {
        /// <summary>
        /// Gets a string expression for the specified BatArmFilter.
        /// </summary>
        /// <param name="filter">The filter to be applied.</param>
        /// <returns>A DataFilterStringExpression instance built from the selected batter hands.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="filter" /> is <see langword="null" />.</exception>
        public DataFilterStringExpression GetExpression(BatArmFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            // Only facets marked selected are sent, each hand mapped to its database form.
            var selectedinfo = filter.AllFacets
                .Cast<ISelectableModel<Hand>>()
                .Where(f => f.IsSelected)
                .Select( f => f.Model.ToDbHand())
                .ToArray();

            // "batterstand" is the query column; if nothing is selected the array is empty.
            return DataFilterStringExpression.Build("batterstand", selectedinfo);
        }
    }
}
