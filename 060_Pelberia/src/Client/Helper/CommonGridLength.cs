/*
 * Holds a length as a number plus a relative flag, shown as a trailing star, and converts it to
 * and from invariant-culture text.
 */
using System.Globalization;
namespace Pelberia.Client.Helper;
public record struct CommonGridLength(double Value,bool IsRelative)
{
    public static CommonGridLength OnePixelValue => new CommonGridLength(1,false);
    public override string ToString()
    {
        return Value.ToString(CultureInfo.InvariantCulture)+(IsRelative?"*":"");
    }

    public static CommonGridLength FromString(string s)
    {
        if(s==null)
            return default;
        // A star anywhere marks the length relative: "1.5*" gives (1.5, true), while null or
        // unparsable text gives (0, false).
        var r=s.Contains("*");
        s=s.Replace("*","");
        if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var dr))
        {
            return new(dr,r);
        }
        return default;
    }
}
