/*
 * Turns a ball-in-play result filter into a string query expression. The expression matches only
 * the last pitch of an at-bat (lastpitch equal to "true"), combined by And with an Or of one
 * clause per selected safe or out option. Safe options and most out options become "atbattype"
 * clauses built from the at-bat result sets that BipResultFilter maps each option to. Sacrifice
 * bunts are built by BuntsExpressionConverter, and AllOuts is an Or of every concrete out option.
 */
using System.Linq;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters
{
    public sealed class BipResultExpressionConverter :
        IDataFilterExpressionConverter<BipResultFilter, DataFilterStringExpression>
    {
        #region IDataFilterExpressionConverter

        public DataFilterStringExpression GetExpression(BipResultFilter filter,
            FilterExpressionContext context = FilterExpressionContext.Default)
        {

            ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

            // An empty filter yields null rather than an expression, so callers must handle a null
            // result; the context argument is not used.
            if (filter.IsEmpty) return null;

            return DataFilterStringExpression.And(new[]
            {
                GetPitchPropertiesExpression(),
                GetNonPitchPropertiesExpression(filter)
            });
        }

        /// <summary>
        /// Strikeout is removed from the mapped results before they are cast to their integer
        /// codes, so a Strikeout entry never reaches the "atbattype" list.
        /// </summary>
        private static string GetExpression(BipSafeResultFilterOption value) =>
            DataFilterStringExpression.Build("atbattype",
                BipResultFilter.BipSafeResultFilter.Mapping[value]
                    .Except(AtBatResult.Strikeout).Cast<int>().ToArray());

        private static string GetExpression(BipOutResultFilterOption value)
        {
            // SacrificeBunt uses the bunt-sacrifice expression instead of its own result set, and
            // AllOuts recurses through this method for each concrete out option, so its clause is
            // the Or of all of them.
            return value switch
            {
                BipOutResultFilterOption.SacrificeBunt =>
                    BuntsExpressionConverter.GetExpression(BuntBipFilterOption.BuntSacrifice),
                BipOutResultFilterOption.AllOuts =>
                    DataFilterStringExpression.Or(BipResultFilter.BipOutResultFilter.ValuesWithoutAll.Select(
                        GetExpression), false),
                _ => DataFilterStringExpression.Build("atbattype",
                    BipResultFilter.BipOutResultFilter.Mapping[value].Cast<int>().ToArray())
            };
        }

        #endregion

        public static string GetPitchPropertiesExpression() =>
            DataFilterStringExpression.Build("lastpitch", "true", CompareOptions.Equal);

        /// <summary>
        /// Selected safe and selected out options are joined into one Or; with two safe options and
        /// one out option selected, the result holds three clauses.
        /// </summary>
        public static string GetNonPitchPropertiesExpression(BipResultFilter filter)
        {
            var safeExpr = filter.SafeFilter.AllFacets.Cast<ISelectableModel<BipSafeResultFilterOption>>()
                .Where(facet => facet.IsSelected).Select(facet => GetExpression(facet.Model));
            var outExpr = filter.OutFilter.AllFacets.Cast<ISelectableModel<BipOutResultFilterOption>>()
                .Where(facet => facet.IsSelected).Select(facet => GetExpression(facet.Model));

            return DataFilterStringExpression.Or(safeExpr.Concat(outExpr), false);
        }
    }
}
