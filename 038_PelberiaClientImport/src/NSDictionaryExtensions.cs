/*
 * Extension helpers for reading a keyed-archive property list, in which objects sit in one flat
 * array and point at each other by UID indices into it. Every method that follows such a reference
 * takes that array as repository. The scalar getters return a fallback value when a key is missing
 * or holds another type. The class-name check and the color conversion can throw.
 */
using Claunia.PropertyList;
using SkiaSharp;

namespace Pelberia.Client.Import;

internal static class NSDictionaryExtensions
{
    internal static double GetDoubleForKey(this NSDictionary dict, string key)
    {
        // Only NSNumbers stored as reals count; a missing key or an integer-typed number yields
        // NaN, which GetColorFromDictionary and GetPointFromDictionary pass on.
        return dict.ObjectForKey(key) is NSNumber c && c.isReal() ? c.ToDouble() : Double.NaN;
    }

    internal static bool GetBoolForKey(this NSDictionary dict, string key)
    {
        return dict.ObjectForKey(key) is NSNumber c && c.isBoolean() && c.ToBool();
    }

    internal static int GetIntForKey(this NSDictionary dict, string key)
    {
        return dict.ObjectForKey(key) is NSNumber c && c.isInteger() ? c.ToInt() : 0;
    }

    internal static int GetPlistIndexForKey(this NSDictionary dict, string key)
    {
        // A missing or non-UID value gives index 0, so lookups through it land on the repository's
        // first entry instead of failing.
        return dict.ObjectForKey(key) is UID c ? (int)c.ToUInt64() : 0;
    }

    internal static NSDictionary? GetChildDictionary(this NSDictionary dict, string key, NSArray repository, string? classContactName = null)
    {
        int uuidOfChildDict = dict.GetPlistIndexForKey(key);
        var child = repository[uuidOfChildDict] as NSDictionary;

        // The class check runs only when a name is given; a mismatch throws ArgumentException.
        if (!String.IsNullOrEmpty(classContactName))
        {
            child!.EnsureClassNameIs(classContactName, repository);
        }

        return child;
    }

    internal static IEnumerable<object> GetValuesForArray(this NSDictionary dict, string key, NSArray repository)
    {
        // The element UIDs sit under NS.objects of the referenced dictionary; a missing list
        // yields nothing, and each UID is resolved only as the caller enumerates, giving null for
        // entries that are not dictionaries.
        var childValues = dict.GetChildDictionary(key, repository)!.ObjectForKey("NS.objects") as NSArray;
        var refs = childValues?.OfType<UID>() ?? Array.Empty<UID>();

        foreach (var uuidRef in refs)
        {
            var child = repository[(int)uuidRef.ToUInt64()] as NSDictionary;
            yield return child!;
        }
    }

    internal static void EnsureClassNameIs(this NSDictionary dict, string expectedClassName, NSArray repository)
    {
        string className = dict.GetClassName(repository);
        if (className != expectedClassName)
        {
            throw new ArgumentException($"Unexpected class. Expecting: \"{expectedClassName}\" Actual: \"{className}\"");
        }
    }

    internal static string GetClassName(this NSDictionary dict, NSArray repository)
    {
        // $class holds a UID to a class-description dictionary, whose $classname string is
        // returned.
        return (repository[dict.GetPlistIndexForKey("$class")] as NSDictionary)!.GetStringForKey("$classname")!;
    }

    internal static string? GetStringForKey(this NSDictionary dict, string key)
    {
        return (dict.ObjectForKey(key) as NSString)?.Content;
    }

    internal static string? GetBase64StringForKey(this NSDictionary dict, string key)
    {
        return (dict.ObjectForKey(key) as NSData)?.GetBase64EncodedData();
    }

    internal static SKColor GetColorFromDictionary(this NSDictionary dict)
    {
        byte red = DoubleToColorByte(dict.GetDoubleForKey("STColorRedCodingKey"));
        byte green = DoubleToColorByte(dict.GetDoubleForKey("STColorGreenCodingKey"));
        byte blue = DoubleToColorByte(dict.GetDoubleForKey("STColorBlueCodingKey"));
        byte alpha = DoubleToColorByte(dict.GetDoubleForKey("STColorAlphaCodingKey"));

        return new SKColor(red, green, blue, alpha);
    }

    internal static SKPoint GetPointFromDictionary(this NSDictionary dict)
    {
        // Missing coordinates arrive as NaN and are narrowed to float.
        double xValue = dict.GetDoubleForKey("STPointXCodingKey");
        double yValue = dict.GetDoubleForKey("STPointYCodingKey");

        var point = new SKPoint((float)xValue, (float)yValue);

        return point;
    }

    internal static byte DoubleToColorByte(double value)
    {
        // Scales a 0 to 1 component to a byte: 1.0 gives 255, and 0.5 gives 127.5, which
        // Convert.ToByte rounds to even, 128. NaN, or a value that rounds outside 0 to 255, throws
        // OverflowException.
        return Convert.ToByte(value * 255);
    }

}
