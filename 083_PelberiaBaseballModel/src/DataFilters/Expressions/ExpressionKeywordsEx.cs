/*
 * Provides the lowercase keywords batter and pitcher for filter expressions.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    public static class ExpressionKeywordsEx
    {
        public const string Batter = "batter";
        public const string Pitcher = "pitcher";
    }
}
