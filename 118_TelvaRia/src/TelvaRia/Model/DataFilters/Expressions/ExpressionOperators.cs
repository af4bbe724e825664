/*
 * Operator tokens for filter expressions: logical joins, comparisons, set tests (in, nin, all),
 * group, match and oid.
 */
namespace TelvaRia.Model.DataFilters.Expressions
{
    public static class ExpressionOperators
    {
        public const string Or = "or";

        public const string And = "and";

        public const string Equal = "eq";

        public const string NotEqual = "ne";

        public const string Less = "lt";

        public const string Greater = "gt";

        public const string LessOrEqual = "lte";

        /// <summary>
        /// Shares its first letters with Greater, so code that matches prefixes must test for gte
        /// before gt.
        /// </summary>
        public const string GreaterOrEqual = "gte";

        public const string In = "in";

        public const string Nin = "nin";

        public const string All = "all";

        public const string Group = "group";

        public const string Match = "match";

        public const string Oid = "oid";
    }
}
