// The visual filter's runtime strings that the localization service reads (the set has no .resx in
// the tree: the text comes from its name).
namespace Pelberia.Baseball.Resources.Core;

public static class VisualFilter
{
    /// <summary>Symbol written after a number of players.</summary>
    public static string PlayerSymbol => "P";
}
