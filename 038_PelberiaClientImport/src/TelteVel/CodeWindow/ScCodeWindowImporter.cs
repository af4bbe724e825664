/*
 * Converts a property-list code-window document into an ScCodeWindow model holding window
 * settings, buttons, links between buttons, and import warnings. Input moves from ImportAsync
 * (file bytes) to Import(byte[]) (read-only stream) to Import(Stream), which pulls out the inner
 * payload, and then to ParseInnerPayload. Every nested value is stored as a UID that indexes one
 * shared objects array, so each reader passes that array along to resolve references. One warnings
 * list is created per import and handed to image decoding and button parsing. It ends up on the
 * window.
 */
using Claunia.PropertyList;

namespace Pelberia.Client.Import.TelteVel.CodeWindow;

public static class ScCodeWindowImporter
{
    /// <summary>
    /// Button key whose UID points to the name-string attribute dictionary. The font family, size,
    /// colour, trait and underline readers all start from this key.
    /// </summary>
    private const string NameStringAttributesCwKey = "m_nameStringAttributes.cw";

    /// <summary>
    /// Archived dictionaries keep their keys and values in two parallel arrays under these two
    /// names. Entry i of the keys array pairs with entry i of the objects array.
    /// </summary>
    private const string NsKeysKey = "NS.keys";

    private const string NsObjectsKey = "NS.objects";

    /// <summary>
    /// Uses the file name without its extension as the title, so "/saves/Lobby.cw" becomes "Lobby".
    /// An empty path throws ArgumentNullException, the same as a null one.
    /// </summary>
    public static async Task<ScCodeWindow> ImportAsync(IFileSystemHelper fileSystem, string filePath)
    {
        ArgumentNullException.ThrowIfNull(fileSystem);
        if (string.IsNullOrEmpty(filePath))
        {
            throw new ArgumentNullException(nameof(filePath));
        }

        // The rest of the import is synchronous, so the continuation does not need the caller's
        // context.
        byte[] fileContents = await fileSystem.ReadAllBytesAsync(filePath).ConfigureAwait(false);
        string title = Path.GetFileNameWithoutExtension(filePath);
        return Import(fileContents, title);
    }

    /// <summary>
    /// A null title falls back to "Imported Code Window". The stream is read-only and is disposed
    /// on return, which is fine because Import(Stream) finishes parsing before it returns.
    /// </summary>
    public static ScCodeWindow Import(byte[] fileContents, string? title = null)
    {
        ArgumentNullException.ThrowIfNull(fileContents);
        using MemoryStream stream = new(fileContents, false);
        return Import(stream, title ?? "Imported Code Window");
    }

    /// <summary>
    /// Parsing happens in two stages: the outer document yields the inner payload bytes, and those
    /// bytes are then parsed. The default title is repeated here because callers can enter at this
    /// overload directly.
    /// </summary>
    public static ScCodeWindow Import(Stream stream, string? title = null)
    {
        ArgumentNullException.ThrowIfNull(stream);
        byte[] innerPayload = ScCodeWindowPlistReader.ReadOuterInnerPayload(stream);
        return ParseInnerPayload(innerPayload, title ?? "Imported Code Window");
    }

    /// <summary>
    /// Takes inner payload bytes that have already been extracted. Creates the single warnings list
    /// that all later readers append to.
    /// </summary>
    internal static ScCodeWindow ParseInnerPayload(byte[] innerPayload, string title)
    {
        List<string> warnings = [];
        NSDictionary root = ScCodeWindowPlistReader.LoadInnerDocument(innerPayload);
        // The top dictionary holds the window's own keys, and the objects array is the table that
        // every UID resolves against. Both are passed to every later read.
        NSDictionary top = ScCodeWindowPlistReader.GetFlatTop(root);
        NSArray objects = ScCodeWindowPlistReader.GetObjects(root);
        // A missing fill type gives null. The window background image is decoded only when
        // m_backgroundImage is a UID that resolves to a dictionary; otherwise the image stays null
        // and no warning is added.
        ScCodeWindow window = new()
        {
            Title = title,
            BackgroundColor = ScCodeWindowPlistReader.ReadRgbaDictionary(objects, top, "m_backgroundColor"),
            WindowFrame = ScCodeWindowPlistReader.ReadFrame(objects, top, "m_rememberedWindowFrame"),
            DefaultLeadTime = ScCodeWindowPlistReader.ReadDouble(top, "m_defaultLeadTime"),
            BackgroundImageFillType = ((top.ObjectForKey("m_backgroundImageFillType") as NSNumber)?.ToInt()),
            WindowBackgroundImage = ((top.ObjectForKey("m_backgroundImage") as UID) is UID backgroundImageUid
                     && ScCodeWindowPlistReader.Dereference(objects, backgroundImageUid) is NSDictionary backgroundImage
                ? ScCodeWindowImageDecoder.TryDecodeImageDictionary(objects, backgroundImage, warnings)
                : null)
        };
        // If m_codeButtons is absent, Buttons is an empty list rather than null.
        List<ScCodeButton> buttons = [];
        if (top.ObjectForKey("m_codeButtons") is UID buttonsArrayUid)
        {
            foreach (NSDictionary button in ScCodeWindowPlistReader.EnumerateChildObjects(objects, buttonsArrayUid))
            {
                buttons.Add(ParseButton(objects, button, warnings));
            }
        }

        // Links are parsed separately from buttons and refer to them by object index, not by
        // position in the Buttons list. Consumers match FromButtonObjectIndex and
        // ToButtonObjectIndex against ScCodeButton.ObjectIndex.
        List<ScCodeLink> links = [];
        if (top.ObjectForKey("m_codeButtonLinks") is UID linksArrayUid)
        {
            foreach (NSDictionary link in ScCodeWindowPlistReader.EnumerateChildObjects(objects, linksArrayUid))
            {
                links.Add(ParseLink(objects, link));
            }
        }

        window.Buttons = buttons;
        window.Links = links;
        window.Warnings = warnings;
        return window;
    }

    /// <summary>
    /// Reads the scalar fields in the initializer, then adds script data, the background image,
    /// type warnings and hotkey mapping, in that order. ObjectIndex is the button's position in the
    /// objects array, and links use it as the button's identity.
    /// </summary>
    private static ScCodeButton ParseButton(NSArray objects, NSDictionary button, List<string> warnings)
    {
        ScCodeButton parsed = new()
        {
            ObjectIndex = ScCodeWindowPlistReader.GetObjectIndex(objects, button),
            CodeButtonType = ScCodeWindowPlistReader.ReadInt(button, "m_codeButtonType"),
            PrimaryName = ScCodeWindowPlistReader.ReadString(objects, button, "m_primaryName"),
            DefaultOutput = ScCodeWindowDefaultOutput.NormalizeDisplayOverride(ScCodeWindowPlistReader.ReadString(objects, button, "m_defaultOutput")),
            SecondaryName = ScCodeWindowPlistReader.ReadString(objects, button, "m_secondaryName"),
            Frame = ScCodeWindowPlistReader.ReadFrame(objects, button, "m_frame.cg"),
            BackgroundColor = ScCodeWindowPlistReader.ReadRgbaDictionary(objects, button, "m_backgroundColor.cw"),
            BorderColor = ScCodeWindowPlistReader.ReadRgbaDictionary(objects, button, "m_borderCGColor"),
            BorderWidth = ScCodeWindowPlistReader.ReadDouble(button, "m_borderWidth"),
            HasCustomLeadTime = ScCodeWindowPlistReader.ReadBool(button, "m_hasCustomLeadTime"),
            CustomLeadTime = ScCodeWindowPlistReader.ReadDouble(button, "m_customLeadTime"),
            HasLagTime = ScCodeWindowPlistReader.ReadBool(button, "m_hasLagTime"),
            LagTime = ScCodeWindowPlistReader.ReadDouble(button, "m_lagTime"),
            ShowHotkey = ScCodeWindowPlistReader.ReadBool(button, "m_showHotkey"),
            ShowTitle = ScCodeWindowPlistReader.ReadBool(button, "m_showTitle"),
            PopulateTimeline = ScCodeWindowPlistReader.ReadBool(button, "m_populateTimeline"),
            Hotkey = ParseHotkey(objects, button),
            FontFamily = ReadFontFamily(objects, button),
            FontSize = ReadFontSize(objects, button),
            TextColor = ReadTextColor(objects, button),
            IsBold = ReadFontBold(objects, button),
            IsItalic = ReadFontItalic(objects, button),
            IsUnderline = ReadFontUnderline(objects, button)
        };
        // Script data is applied after construction because it mutates the object just built.
        ApplyScriptData(objects, button, parsed);
        if (button.ObjectForKey("m_backgroundCGImage") is UID backgroundImageUid
            && ScCodeWindowPlistReader.Dereference(objects, backgroundImageUid) is NSDictionary backgroundImage)
        {
            parsed.BackgroundImage = ScCodeWindowImageDecoder.TryDecodeImageDictionary(objects, backgroundImage, warnings);
        }

        // Buttons of type 2 or 3 are still returned with every field filled in. They only produce
        // a warning so the caller knows they are layout-only.
        if (parsed.CodeButtonType is 2 or 3)
        {
            warnings.Add($"Button '{parsed.PrimaryName ?? "(unnamed)"}' uses SC chart/box type {parsed.CodeButtonType}; imported as layout-only shape.");
        }

        // PelberiaHotkey stays null when there is no hotkey or when mapping fails. A failed
        // mapping warns only if the key is non-blank. For example, a key of " F13 " appears as
        // 'F13' in the message, while a blank key fails silently.
        if (parsed.Hotkey is not null)
        {
            parsed.PelberiaHotkey = ScHotkeyMapper.Map(parsed.Hotkey.Key, parsed.Hotkey.ModifierFlags);
            if (parsed.PelberiaHotkey is null && !string.IsNullOrWhiteSpace(parsed.Hotkey.Key))
            {
                warnings.Add($"Button '{parsed.PrimaryName ?? "(unnamed)"}' hotkey '{parsed.Hotkey.Key.Trim()}' was not imported (not assignable in Pelberia).");
            }
        }

        return parsed;
    }

    /// <summary>
    /// m_type may be an inline integer or a UID that resolves to a number. An inline non-integer, a
    /// missing key or any other node gives -1. A number reached through a UID is accepted without
    /// the integer check.
    /// </summary>
    private static ScCodeLink ParseLink(NSArray objects, NSDictionary link)
    {
        NSObject? typeNode = link.ObjectForKey("m_type");
        int linkType = typeNode switch
        {
            NSNumber { } number when number.isInteger() => number.ToInt(),
            UID uid when ScCodeWindowPlistReader.Dereference(objects, uid) is NSNumber { } number => number.ToInt(),
            _ => -1
        };
        return new ScCodeLink
        {
            FromButtonObjectIndex = ScCodeWindowPlistReader.ResolveObjectIndex(objects, link.ObjectForKey("m_fromButton")),
            ToButtonObjectIndex = ScCodeWindowPlistReader.ResolveObjectIndex(objects, link.ObjectForKey("m_toButton")),
            LinkType = linkType
        };
    }

    /// <summary>
    /// Follows the chain m_hotkey UID, then dictionary, then m_keyEvent UID, then dictionary. A
    /// break anywhere in the chain returns null, so the button gets no hotkey and no mapping
    /// warning.
    /// </summary>
    private static ScHotkey? ParseHotkey(NSArray objects, NSDictionary button)
    {
        if (button.ObjectForKey("m_hotkey") is not UID hotkeyUid
            || ScCodeWindowPlistReader.Dereference(objects, hotkeyUid) is not NSDictionary hotkeyDict
            || hotkeyDict.ObjectForKey("m_keyEvent") is not UID keyEventUid
            || ScCodeWindowPlistReader.Dereference(objects, keyEventUid) is not NSDictionary keyEvent)
        {
            return null;
        }

        // NSKeys is used only when NSUnmodKeys is absent.
        NSObject? keyNode = keyEvent.ObjectForKey("NSUnmodKeys")
                            ?? keyEvent.ObjectForKey("NSKeys");
        string? key = ReadPlistString(objects, keyNode);
        long modifiers = 0;
        if (keyEvent.ObjectForKey("NSModifierFlags") is NSNumber { } modifierFlags)
        {
            modifiers = (long)modifierFlags.ToDouble();
        }

        return new ScHotkey
        {
            Key = key,
            ModifierFlags = modifiers
        };
    }

    /// <summary>
    /// Accepts a string stored inline or a UID that resolves to a string. A null node or any other
    /// type gives null.
    /// </summary>
    private static string? ReadPlistString(NSArray objects, NSObject? node)
    {
        if (node is NSString direct)
        {
            return direct.Content;
        }

        if (node is UID uid && ScCodeWindowPlistReader.Dereference(objects, uid) is NSString referenced)
        {
            return referenced.Content;
        }

        return null;
    }

    /// <summary>
    /// When m_scriptData is missing or does not resolve to a dictionary, ScriptCode stays null and
    /// ScriptUsesRegularExpression stays false.
    /// </summary>
    private static void ApplyScriptData(NSArray objects, NSDictionary button, ScCodeButton parsed)
    {
        if (button.ObjectForKey("m_scriptData") is not UID scriptUid
            || ScCodeWindowPlistReader.Dereference(objects, scriptUid) is not NSDictionary scriptDict)
        {
            return;
        }

        parsed.ScriptCode = ReadPlistString(objects, scriptDict.ObjectForKey("script_code"));
        parsed.ScriptUsesRegularExpression = ScCodeWindowPlistReader.ReadBool(scriptDict, "script_regular_expression");
    }

    /// <summary>
    /// Returns "Helvetica" when the attribute dictionary is missing, has no __CWFont entry, or that
    /// entry has no font name.
    /// </summary>
    private static string ReadFontFamily(NSArray objects, NSDictionary button)
    {
        if (button.ObjectForKey(NameStringAttributesCwKey) is not UID attrsUid
            || ScCodeWindowPlistReader.Dereference(objects, attrsUid) is not NSDictionary attrs)
        {
            return "Helvetica";
        }

        return ReadAttributeFontName(objects, attrs) ?? "Helvetica";
    }

    /// <summary>
    /// Falls back to 12 in the same cases that make the family fall back.
    /// </summary>
    private static int ReadFontSize(NSArray objects, NSDictionary button)
    {
        if (button.ObjectForKey(NameStringAttributesCwKey) is not UID attrsUid
            || ScCodeWindowPlistReader.Dereference(objects, attrsUid) is not NSDictionary attrs)
        {
            return 12;
        }

        return ReadAttributeFontSize(objects, attrs) ?? 12;
    }

    /// <summary>
    /// Unlike family and size, a missing colour is left null instead of defaulting.
    /// </summary>
    private static ScRgbaColor? ReadTextColor(NSArray objects, NSDictionary button)
    {
        if (button.ObjectForKey(NameStringAttributesCwKey) is not UID attrsUid
            || ScCodeWindowPlistReader.Dereference(objects, attrsUid) is not NSDictionary attrs)
        {
            return null;
        }

        return ReadAttributeForegroundColor(objects, attrs);
    }

    /// <summary>
    /// Bold is bit 0x02 of the trait value and italic is bit 0x01. Traits 3 sets both, traits 2
    /// sets bold only, and missing traits set neither.
    /// </summary>
    private static bool ReadFontBold(NSArray objects, NSDictionary button)
    {
        return ReadFontTraitMask(objects, button, 0x02);
    }

    private static bool ReadFontItalic(NSArray objects, NSDictionary button)
    {
        return ReadFontTraitMask(objects, button, 0x01);
    }

    /// <summary>
    /// First checks a top-level NSUnderline number, then NSUnderlineStyleAttribute inside the
    /// __CWFont dictionary. Any positive value means underlined; zero, negative or missing means
    /// not underlined.
    /// </summary>
    private static bool ReadFontUnderline(NSArray objects, NSDictionary button)
    {
        if (button.ObjectForKey(NameStringAttributesCwKey) is not UID attrsUid
            || ScCodeWindowPlistReader.Dereference(objects, attrsUid) is not NSDictionary attrs)
        {
            return false;
        }

        int? underline = ReadAttributeNumber(objects, attrs, "NSUnderline");
        if (underline is > 0)
        {
            return true;
        }

        int? underlineStyle = ReadAttributeFontDictionaryNumber(objects, attrs, "NSUnderlineStyleAttribute");
        return underlineStyle is > 0;
    }

    /// <summary>
    /// The trait value arrives already rounded to an int, so a real value of 2.0 tests as 2.
    /// </summary>
    private static bool ReadFontTraitMask(NSArray objects, NSDictionary button, int traitMask)
    {
        int? traits = ReadButtonFontAttributeNumber(objects, button, "NSFontTraitAttribute");
        if (traits is null)
        {
            return false;
        }

        int mask = traits.Value;
        return (mask & traitMask) != 0;
    }

    private static int? ReadButtonFontAttributeNumber(NSArray objects, NSDictionary button, string attributeName)
    {
        if (button.ObjectForKey(NameStringAttributesCwKey) is not UID attrsUid
            || ScCodeWindowPlistReader.Dereference(objects, attrsUid) is not NSDictionary attrs)
        {
            return null;
        }

        return ReadAttributeFontDictionaryNumber(objects, attrs, attributeName);
    }

    /// <summary>
    /// Stops at the first key named "__CWFont" whose value is a dictionary. If that dictionary
    /// lacks the attribute, the result is null even when a later entry might have it. Values are
    /// rounded, so 2.6 becomes 3.
    /// </summary>
    private static int? ReadAttributeFontDictionaryNumber(NSArray objects, NSDictionary attrs, string attributeName)
    {
        if (attrs.ObjectForKey(NsKeysKey) is not NSArray keys
            || attrs.ObjectForKey(NsObjectsKey) is not NSArray values)
        {
            return null;
        }

        for (int i = 0; i < keys.Count; i++)
        {
            if (ScCodeWindowPlistReader.Dereference(objects, keys[i]) is NSString key
                && key.Content == "__CWFont"
                && ScCodeWindowPlistReader.Dereference(objects, values[i]) is NSDictionary fontAttrs)
            {
                return ReadNsDictionaryNumberValue(objects, fontAttrs, attributeName) is double numberValue
                    ? (int)Math.Round(numberValue)
                    : null;
            }
        }

        return null;
    }

    /// <summary>
    /// Reads a number directly from the top level of the attribute dictionary, without rounding. A
    /// matching key whose value is not a number is skipped and scanning continues.
    /// </summary>
    private static int? ReadAttributeNumber(NSArray objects, NSDictionary attrs, string attributeKeyName)
    {
        if (attrs.ObjectForKey(NsKeysKey) is not NSArray keys || attrs.ObjectForKey(NsObjectsKey) is not NSArray values)
        {
            return null;
        }

        for (int i = 0; i < keys.Count; i++)
        {
            if (ScCodeWindowPlistReader.Dereference(objects, keys[i]) is NSString key
                && key.Content == attributeKeyName
                && ScCodeWindowPlistReader.Dereference(objects, values[i]) is NSNumber number)
            {
                return number.ToInt();
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same first-__CWFont lookup as the number reader and then asks for
    /// NSFontNameAttribute.
    /// </summary>
    private static string? ReadAttributeFontName(NSArray objects, NSDictionary attrs)
    {
        if (attrs.ObjectForKey(NsKeysKey) is not NSArray keys || attrs.ObjectForKey(NsObjectsKey) is not NSArray values)
        {
            return null;
        }

        for (int i = 0; i < keys.Count; i++)
        {
            if (ScCodeWindowPlistReader.Dereference(objects, keys[i]) is NSString key
                && key.Content == "__CWFont"
                && ScCodeWindowPlistReader.Dereference(objects, values[i]) is NSDictionary fontAttrs)
            {
                return ReadNsDictionaryStringValue(objects, fontAttrs, "NSFontNameAttribute");
            }
        }

        return null;
    }

    /// <summary>
    /// The size is rounded to the nearest integer, so 13.5 becomes 14 under Math.Round's default
    /// to-even rule and 12.4 becomes 12.
    /// </summary>
    private static int? ReadAttributeFontSize(NSArray objects, NSDictionary attrs)
    {
        if (attrs.ObjectForKey(NsKeysKey) is not NSArray keys || attrs.ObjectForKey(NsObjectsKey) is not NSArray values)
        {
            return null;
        }

        for (int i = 0; i < keys.Count; i++)
        {
            if (ScCodeWindowPlistReader.Dereference(objects, keys[i]) is NSString key
                && key.Content == "__CWFont"
                && ScCodeWindowPlistReader.Dereference(objects, values[i]) is NSDictionary fontAttrs)
            {
                return ReadNsDictionaryNumberValue(objects, fontAttrs, "NSFontSizeAttribute") is double sizeValue
                    ? (int)Math.Round(sizeValue)
                    : null;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first "__CWForegroundColor" entry whose value is a dictionary, converted through
    /// ReadNsDictionaryRgba.
    /// </summary>
    private static ScRgbaColor? ReadAttributeForegroundColor(NSArray objects, NSDictionary attrs)
    {
        if (attrs.ObjectForKey(NsKeysKey) is not NSArray keys || attrs.ObjectForKey(NsObjectsKey) is not NSArray values)
        {
            return null;
        }

        for (int i = 0; i < keys.Count; i++)
        {
            if (ScCodeWindowPlistReader.Dereference(objects, keys[i]) is NSString key
                && key.Content == "__CWForegroundColor"
                && ScCodeWindowPlistReader.Dereference(objects, values[i]) is NSDictionary colorDict)
            {
                return ReadNsDictionaryRgba(objects, colorDict);
            }
        }

        return null;
    }

    /// <summary>
    /// Returns on the first key that matches. If that key's value is not a string, the result is
    /// null and later entries are not checked.
    /// </summary>
    private static string? ReadNsDictionaryStringValue(NSArray objects, NSDictionary dict, string keyName)
    {
        if (dict.ObjectForKey(NsKeysKey) is not NSArray keys || dict.ObjectForKey(NsObjectsKey) is not NSArray values)
        {
            return null;
        }

        for (int i = 0; i < keys.Count; i++)
        {
            if (ScCodeWindowPlistReader.Dereference(objects, keys[i]) is NSString key
                && key.Content == keyName)
            {
                return (ScCodeWindowPlistReader.Dereference(objects, values[i]) as NSString)?.Content;
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike the string reader, a matching key with a non-number value does not end the search;
    /// scanning moves on.
    /// </summary>
    private static double? ReadNsDictionaryNumberValue(NSArray objects, NSDictionary dict, string keyName)
    {
        if (dict.ObjectForKey(NsKeysKey) is not NSArray keys || dict.ObjectForKey(NsObjectsKey) is not NSArray values)
        {
            return null;
        }

        for (int i = 0; i < keys.Count; i++)
        {
            if (ScCodeWindowPlistReader.Dereference(objects, keys[i]) is NSString key
                && key.Content == keyName
                && ScCodeWindowPlistReader.Dereference(objects, values[i]) is NSNumber number)
            {
                return number.ToDouble();
            }
        }

        return null;
    }

    /// <summary>
    /// Starts from a default colour (R, G and B at 0, A at 1.0) and overwrites only the components
    /// it finds as "r", "g", "b" or "a". For example, r=1 and g=0.5 give (1, 0.5, 0, 1). A
    /// dictionary with the two arrays but no usable components still returns a colour rather than
    /// null.
    /// </summary>
    private static ScRgbaColor? ReadNsDictionaryRgba(NSArray objects, NSDictionary dict)
    {
        if (dict.ObjectForKey(NsKeysKey) is not NSArray keys || dict.ObjectForKey(NsObjectsKey) is not NSArray values)
        {
            return null;
        }

        ScRgbaColor color = new();
        for (int i = 0; i < keys.Count; i++)
        {
            if (ScCodeWindowPlistReader.Dereference(objects, keys[i]) is not NSString key
                || ScCodeWindowPlistReader.Dereference(objects, values[i]) is not NSNumber number)
            {
                continue;
            }

            switch (key.Content)
            {
                case "r":
                    color.R = number.ToDouble();
                    break;
                case "g":
                    color.G = number.ToDouble();
                    break;
                case "b":
                    color.B = number.ToDouble();
                    break;
                case "a":
                    color.A = number.ToDouble();
                    break;
            }
        }

        return color;
    }
}

/// <summary>
/// Result of one import. Buttons, Links and Warnings start as empty lists and are replaced once
/// parsing finishes.
/// </summary>
public sealed class ScCodeWindow
{
    public string? Title { get; set; }

    public ScRgbaColor? BackgroundColor { get; set; }

    public ScFrame? WindowFrame { get; set; }

    public int? BackgroundImageFillType { get; set; }

    public ScEmbeddedImage? WindowBackgroundImage { get; set; }

    public double DefaultLeadTime { get; set; }

    public IReadOnlyList<ScCodeButton> Buttons { get; set; } = [];

    public IReadOnlyList<ScCodeLink> Links { get; set; } = [];

    public IReadOnlyList<string> Warnings { get; set; } = [];
}

/// <summary>
/// One parsed button. FontFamily and FontSize are always set by the importer, falling back to
/// defaults when needed, while the colour, image, hotkey and script fields may stay null.
/// </summary>
public sealed class ScCodeButton
{
    public int ObjectIndex { get; set; }

    public int CodeButtonType { get; set; }

    public string? PrimaryName { get; set; }

    public string? DefaultOutput { get; set; }

    public string? SecondaryName { get; set; }

    public ScFrame? Frame { get; set; }

    public ScRgbaColor? BackgroundColor { get; set; }

    public ScRgbaColor? BorderColor { get; set; }

    public double BorderWidth { get; set; }

    public bool HasCustomLeadTime { get; set; }

    public double CustomLeadTime { get; set; }

    public bool HasLagTime { get; set; }

    public double LagTime { get; set; }

    public bool ShowHotkey { get; set; }

    public bool ShowTitle { get; set; }

    public bool PopulateTimeline { get; set; }

    public ScHotkey? Hotkey { get; set; }

    /// <summary>
    /// Set only from ScHotkeyMapper.Map when Hotkey is present; otherwise it stays null.
    /// </summary>
    public Pelberia.Client.Skia.Services.HotKey.V1? PelberiaHotkey { get; set; }

    public string? FontFamily { get; set; }

    public int FontSize { get; set; }

    public ScRgbaColor? TextColor { get; set; }

    public bool IsBold { get; set; }

    public bool IsItalic { get; set; }

    public bool IsUnderline { get; set; }

    public ScEmbeddedImage? BackgroundImage { get; set; }

    public string? ScriptCode { get; set; }

    public bool ScriptUsesRegularExpression { get; set; }
}

/// <summary>
/// Connection between two buttons, identified by their ObjectIndex values. LinkType is -1 when the
/// type was missing or unreadable.
/// </summary>
public sealed class ScCodeLink
{
    public int FromButtonObjectIndex { get; set; }

    public int ToButtonObjectIndex { get; set; }

    public int LinkType { get; set; }
}

public sealed class ScFrame
{
    public double X { get; set; }

    public double Y { get; set; }

    public double Width { get; set; }

    public double Height { get; set; }
}

/// <summary>
/// Alpha defaults to 1.0, so a colour read without an "a" component keeps alpha 1.
/// </summary>
public sealed class ScRgbaColor
{
    public double R { get; set; }

    public double G { get; set; }

    public double B { get; set; }

    public double A { get; set; } = 1.0;
}

/// <summary>
/// ModifierFlags is 0 when the key event had no NSModifierFlags number.
/// </summary>
public sealed class ScHotkey
{
    public string? Key { get; set; }

    public long ModifierFlags { get; set; }
}

public sealed class ScEmbeddedImage
{
    public int Width { get; set; }

    public int Height { get; set; }

    public byte[]? RgbaPixels { get; set; }
}
