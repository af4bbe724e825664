using Avalonia.Controls;
using Pelberia.Client.Helper;

namespace Pelberia.Themes.Avalonia.Extensions;

public static class CommonGridLengthExtensions
{
    /// <summary>
    /// Relative lengths become star units and all others pixels; Auto is not representable here.
    /// </summary>
    public static GridLength ToAvGridLength(this CommonGridLength commonGridLength)
    {
        return new GridLength(commonGridLength.Value,
            commonGridLength.IsRelative ? GridUnitType.Star : GridUnitType.Pixel);
    }

    /// <summary>
    /// Auto lengths come back as non-relative pixels, so Auto does not survive a round trip.
    /// </summary>
    public static CommonGridLength ToCommonGridLength(this GridLength gridLength)
    {
        return new CommonGridLength(gridLength.Value, gridLength.IsStar);
    }
}
