/*
 * Holds the short string tokens used as operators when building data filter expressions. Equal
 * through All use the same names as the members of CompareOptions in this namespace.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions
{
    /// <summary>
    /// Represents the set of operators used to construct data filter expressions.
    /// </summary>
    public static class ExpressionOperators
    {
        /// <summary>
        /// These are const strings, so each value is embedded wherever it is used. Changing one
        /// means rebuilding every project that references it.
        /// </summary>
        public const string Or = "or";
        public const string And = "and";
        public const string Equal = "eq";
        public const string NotEqual = "ne";
        public const string Less = "lt";
        public const string Greater = "gt";
        public const string LessOrEqual = "lte";
        public const string GreaterOrEqual = "gte";
        public const string In = "in";
        public const string Nin = "nin";
        public const string All = "all";
        public const string Group = "group";
        public const string Match = "match";
        public const string Oid = "oid";
    }
}
