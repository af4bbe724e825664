/*
 * Turns the selected pickoff facets of a PickoffAttemptsFilter into one string filter expression.
 * GetExpression walks the catcher facet group first and then the pitcher facet group. Each
 * selected facet becomes a pickofftype condition joined by And to an iscatcher condition: "true"
 * for the catcher group and "false" for the pitcher group. All resulting clauses go into one list
 * and are joined with Or, so a row matches if it fits any selected facet. Both switch blocks hold
 * the same mapping from facet type to pickofftype codes, so a change to one code needs the same
 * change in both.
 */
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using System.Linq;

namespace Pelberia.Baseball.Model.DataFilters;

/// <summary>
/// Holds no fields, so the result of a call depends only on the filter passed in.
/// </summary>
internal sealed class PickoffAttemptsExpressionConverter : IDataFilterExpressionConverter<PickoffAttemptsFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression GetExpression(PickoffAttemptsFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        // The filter is checked before either facet group is read, since both loops dereference
        // it.
        System.ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

        // Holds one clause per selected facet, catcher clauses before pitcher clauses, each group
        // in facet order.
        var list = new System.Collections.Generic.List<string>();

        // Only selected facets count. Cast throws InvalidCastException if a facet does not
        // implement ISelectableModel<PickoffAttemptType>. ToArray takes a snapshot of the selected
        // types before any clause is built.
        foreach(var pickoffAttemptType in filter.PickoffAttemptsCatcher.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<PickoffAttemptType>>().Select(f => f.Model).ToArray())
        {
            string str;
            switch (pickoffAttemptType)
            {
                // Each base-specific type maps to a single pickofftype value compared with Equal.
                // The matching All type lists the three values of its group with In; for example,
                // PickoffOutAll gives In {2, 5, 8}, the same values as the three PickoffOut base
                // cases.
                case PickoffAttemptType.PickoffAttemptsFirstBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 3, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffAttemptsSecondBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 6, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffAttemptsThirdBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 9, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffAttemptsAll:
                    str = DataFilterStringExpression.Build<int>("pickofftype", CompareOptions.In, new int[] { 3, 6, 9 });
                    break;
                case PickoffAttemptType.PickoffOutFirstBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 2, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffOutSecondBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 5, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffOutThirdBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 8, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffOutAll:
                    str = DataFilterStringExpression.Build<int>("pickofftype", CompareOptions.In, new int[] { 2, 5, 8 });
                    break;
                case PickoffAttemptType.PickoffErrorFirstBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 4, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffErrorSecondBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 7, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffErrorThirdBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 10, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffErrorAll:
                    str = DataFilterStringExpression.Build<int>("pickofftype", CompareOptions.In, new int[] { 4, 7, 10 });
                    break;
                // A type with no case here adds no clause at all, rather than an empty or
                // unrestricted one.
                default:
                    continue;
            }
            // The iscatcher condition keeps catcher-group clauses apart from pitcher-group clauses
            // that use the same pickofftype code.
            str = DataFilterStringExpression.And(str, DataFilterStringExpression.Build<string>("iscatcher", "true", CompareOptions.Equal));
            list.Add(str);
        }
        // Repeats the catcher mapping for the pitcher group; only the iscatcher value added after
        // the switch differs.
        foreach(var pickoffAttemptType2 in filter.PickoffAttemptsPitcher.AllFacets.Where(f => f.IsSelected).Cast<ISelectableModel<PickoffAttemptType>>().Select(f => f.Model).ToArray())
        {
            string str;
            switch (pickoffAttemptType2)
            {
                case PickoffAttemptType.PickoffAttemptsFirstBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 3, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffAttemptsSecondBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 6, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffAttemptsThirdBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 9, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffAttemptsAll:
                    str = DataFilterStringExpression.Build<int>("pickofftype", CompareOptions.In, new int[] { 3, 6, 9 });
                    break;
                case PickoffAttemptType.PickoffOutFirstBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 2, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffOutSecondBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 5, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffOutThirdBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 8, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffOutAll:
                    str = DataFilterStringExpression.Build<int>("pickofftype", CompareOptions.In, new int[] { 2, 5, 8 });
                    break;
                case PickoffAttemptType.PickoffErrorFirstBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 4, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffErrorSecondBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 7, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffErrorThirdBase:
                    str = DataFilterStringExpression.Build<int>("pickofftype", 10, CompareOptions.Equal);
                    break;
                case PickoffAttemptType.PickoffErrorAll:
                    str = DataFilterStringExpression.Build<int>("pickofftype", CompareOptions.In, new int[] { 4, 7, 10 });
                    break;
                // As in the catcher loop, an unlisted type is skipped without adding to the list.
                default:
                    continue;
            }
            // "false" here is what separates these clauses from the catcher ones built with
            // "true".
            str = DataFilterStringExpression.And(str, DataFilterStringExpression.Build<string>("iscatcher", "false", CompareOptions.Equal));
            list.Add(str);
        }
        // Suppose the catcher group has PickoffAttemptsFirstBase selected and the pitcher group
        // has PickoffErrorAll selected. The list then holds pickofftype Equal 3 And iscatcher
        // "true", followed by pickofftype In {4, 7, 10} And iscatcher "false". The Or of these two
        // clauses matches rows that fit either one.
        return DataFilterStringExpression.Or(list);
    }
}
