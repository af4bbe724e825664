namespace Pelberia.Themes.Avalonia;

/// <summary>A theme font's weight as Avalonia's.</summary>
public static class FontWeightExtensions
{
    public static global::Avalonia.Media.FontWeight ToAvalonia(this FontWeight weight) => weight switch
    {
        FontWeight.Bold => global::Avalonia.Media.FontWeight.Bold,
        FontWeight.Thin => global::Avalonia.Media.FontWeight.Thin,
        _ => global::Avalonia.Media.FontWeight.Normal,
    };
}
