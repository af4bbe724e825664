namespace Pelberia.Baseball.Resources.Model.MultiGame;

/// <summary>
/// The visual filter's strings that the converters read (the set has no .resx in the tree: the texts come from their names).
/// </summary>
public static class VisualFilter
{
    /// <summary>Suffix of a count shown in the visual filter.</summary>
    public static string Quantity => " Quantity";

    /// <summary>Pitch sequence symbol: the pitch's number in the at-bat.</summary>
    public static string PitchSeqSymbol => "{0}";
}
