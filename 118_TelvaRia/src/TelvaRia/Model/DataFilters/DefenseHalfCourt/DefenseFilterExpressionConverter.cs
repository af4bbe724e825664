/*
 * Turns the selected defense options into a string query in which each option becomes its own
 * clause and the clauses are joined with Or. Every clause pairs the fixed play code 453 with one
 * condition. Selecting Zone and Press therefore gives two clauses: play eq 453 with zone eq true,
 * and play eq 453 with press eq true. Any option outside the three cases throws
 * NotSupportedException.
 */
using Pelberia;
using System;
using System.Linq;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.DefenseHalfCourt
{
    public sealed class DefenseFilterExpressionConverter : DataFilterExpressionConverter<DefenseFilter, DataFilterStringExpression>
    {
        public override DataFilterStringExpression GetExpression(DefenseFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            return DataFilterStringExpression.Or(
                filter.Selected
                    .Select(e => GetSingleExpression(e.Value))
                    .ToArray(),
                true);
        }

        private string GetSingleExpression(FiltrationDefenseHalfCourt filtrationItem)
        {
            string filter = null;

            switch (filtrationItem)
            {
                case FiltrationDefenseHalfCourt.Zone:
                    filter = $"zone eq true";
                    break;
                
                case FiltrationDefenseHalfCourt.Man:
                    // Man has no field of its own; it is expressed as the zone flag being false.
                    filter = $"zone eq false";
                    break;
                
                case FiltrationDefenseHalfCourt.Press:
                    filter = $"press eq true";
                    break;
                
                default:
                    throw new NotSupportedException<FiltrationDefenseHalfCourt>(filtrationItem);
            }

            return DataFilterStringExpression.And(
                $"play eq {453}",
                filter
            );
        }
    }
}
