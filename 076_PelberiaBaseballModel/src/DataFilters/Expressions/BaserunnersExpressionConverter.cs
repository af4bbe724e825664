/*
 * Turns the selected options of a baserunners filter into one string expression over the keywords
 * onb1, onb2 and onb3. The public GetExpression keeps only the selected facets, sends each option
 * through the private switch, and joins the results with DataFilterStringExpression.Or. Each
 * option becomes an And or Or of per-keyword tests made by Build.
 */
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

internal sealed class BaserunnersExpressionConverter : IDataFilterExpressionConverter<BaserunnersFilter, DataFilterStringExpression>
{
    #region Constants and Fields

    private const string Onb1 = "onb1";
    private const string Onb2 = "onb2";
    private const string Onb3 = "onb3";

    #endregion Constants and Fields

    #region Implementation of IDataFilterExpressionConverter<BaserunnersFilter,DataFilterStringExpression>

    public DataFilterStringExpression GetExpression(BaserunnersFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, "filter");

        // Facets are cast to ISelectableModel<BaserunnersOption>, so a facet of another type makes
        // Cast throw when the sequence is enumerated. The selected options are joined with Or, so
        // picking OnFirst and RISP matches a state that fits either one.
        var expression = DataFilterStringExpression.Or(filter.AllFacets.Cast<ISelectableModel<BaserunnersOption>>().Where(f => f.IsSelected).Select(f => GetExpression(f.Model)), false);
        return expression;
    }

    #endregion Implementation of IDataFilterExpressionConverter<BaserunnersFilter,DataFilterStringExpression>

    #region Methods

    /// <summary>
    /// Options that name an exact layout test all three keywords, so OnFirst fails when Onb2 is
    /// also present. OnBase and RISP use Or and leave the other keywords unchecked. For example,
    /// FirstAndThird gives onb1 not equal to 0 And onb2 equal to 0 And onb3 not equal to 0.
    /// </summary>
    private static string GetExpression(BaserunnersOption value)
    {
        switch (value)
        {
            case BaserunnersOption.None:
                return And(Build(Onb1, false), Build(Onb2, false), Build(Onb3, false));
            case BaserunnersOption.OnBase:
                return Or(Build(Onb1, true), Build(Onb2, true), Build(Onb3, true));
            case BaserunnersOption.OnFirst:
                return And(Build(Onb1, true), Build(Onb2, false), Build(Onb3, false));
            case BaserunnersOption.OnSecond:
                return And(Build(Onb1, false), Build(Onb2, true), Build(Onb3, false));
            case BaserunnersOption.OnThird:
                return And(Build(Onb1, false), Build(Onb2, false), Build(Onb3, true));
            case BaserunnersOption.FirstAndSecond:
                return And(Build(Onb1, true), Build(Onb2, true), Build(Onb3, false));
            case BaserunnersOption.FirstAndThird:
                return And(Build(Onb1, true), Build(Onb2, false), Build(Onb3, true));
            case BaserunnersOption.SecondAndThird:
                return And(Build(Onb1, false), Build(Onb2, true), Build(Onb3, true));
            case BaserunnersOption.RISP:
                return Or(Build(Onb2, true), Build(Onb3, true));
            case BaserunnersOption.BasesLoaded:
                return And(Build(Onb1, true), Build(Onb2, true), Build(Onb3, true));
            default:
                // Any value without a case throws rather than producing a partial test.
                throw new NotSupportedException<BaserunnersOption>(value);
        }
    }

    private static string And(params string[] expressions)
    {
        return DataFilterStringExpression.And(expressions);
    }

    private static string Or(params string[] expressions)
    {
        return DataFilterStringExpression.Or(expressions);
    }

    /// <summary>
    /// A runner is present when the keyword's value is anything but "0", and absent when it equals
    /// "0".
    /// </summary>
    private static string Build(string keyword, bool presentOnBase)
    {
        return DataFilterStringExpression.Build(keyword, "0", presentOnBase ? CompareOptions.NotEqual : CompareOptions.Equal);
    }

    #endregion Methods
}
