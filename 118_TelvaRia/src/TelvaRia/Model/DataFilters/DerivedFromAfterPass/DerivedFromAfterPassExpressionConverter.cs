/*
 * Converts the derived-from and after-pass selections into one query that requires both parts.
 * Each selected, visible enum value is turned into its integer and used directly as a play code.
 * Derived-from codes form a single play condition over the whole list. Each after-pass code is
 * instead paired with a ball-delivered condition, and those pairs are joined with Or.
 */
using System.Linq;
using System.Collections.Generic;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.DerivedFromAfterPass
{
    public sealed class DerivedFromAfterPassExpressionConverter : DataFilterExpressionConverter<DerivedFromAfterPassFilter, DataFilterStringExpression>
    {
        public override DataFilterStringExpression GetExpression(DerivedFromAfterPassFilter filter)
        {
            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            // An empty filter yields Empty at once, before either child filter is read.
            if (filter.IsEmpty)
            {
                return DataFilterStringExpression.Empty;
            }

            IEnumerable<EnumEntity<FiltrationAfterPass>> afterPassItems = filter.AfterPassFilter.GetSelectedAndVisibleValues();
            int[] derivedFromPlayTypes = GetPlayTypes(filter.DerivedFromFilter.GetSelectedAndVisibleValues());
            int[] afterPassPlayTypes = GetPlayTypes(afterPassItems);

            string derivedFromOrExpression = GetDerivedFromOrExpression(derivedFromPlayTypes);
            string afterPassOrExpression = GetAfterPassOrExpression(afterPassPlayTypes);

            return DataFilterStringExpression.And(derivedFromOrExpression, afterPassOrExpression);
        }

        private static int[] GetPlayTypes<T>(IEnumerable<EnumEntity<T>> options) where T : System.Enum
        {
            return options.Select(p => System.Convert.ToInt32(p.Value)).ToArray();
        }

        private static string GetDerivedFromOrExpression(int[] options)
        {
            return DataFilterStringExpression.Build("play", options);
        }

        private static string GetAfterPassOrExpression(int[] options)
        {
            // For after-pass codes 3 and 7, this gives play 3 with balldelivered true, or play 7
            // with balldelivered true.
            return DataFilterStringExpression.Or(options.Select(option =>
                DataFilterStringExpression.And(
                    DataFilterStringExpression.Build("play", option),
                    DataFilterStringExpression.Build("balldelivered", true)
                )), true);
        }
    }
}
