/*
 * Builds shared filter fragments once, when the class is first used, through
 * DataFilterStringExpression.Build.
 */
namespace Pelberia.Baseball.Model.DataFilters.Expressions;

public static class SharedExpressions
{
    private static string GetSacrificeBunt(CompareOptions comparer) =>
        DataFilterStringExpression.Build("atbattype", comparer, 31, 32);

    public static string HitIntoPlay { get; } = DataFilterStringExpression.Build("pitchtype", 13, 14);

    public static string LastPitch { get; } = DataFilterStringExpression.Build("lastpitch", "true", CompareOptions.Equal);

    public static string SacrificeBunt { get; } = GetSacrificeBunt(CompareOptions.In);

    /// <summary>
    /// With two values, NotEqual yields "atbattype nin [31,32]", the opposite of the "in" in
    /// SacrificeBunt.
    /// </summary>
    public static string NoSacrificeBunt { get; } = GetSacrificeBunt(CompareOptions.NotEqual);
}
