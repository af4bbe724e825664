/*
 * Wraps another resource dictionary, passing its members through to it, and also records each
 * value set through the indexer as an XAML resource element appended to a text file. The
 * constructor makes sure the file's folder exists and removes any earlier file, so each instance
 * starts the file afresh. GetValueString maps a value to an element name and text, while the
 * public AppendStyle lets callers write an entry with their own element name. Because the members
 * hide rather than override those of ResourceDictionary, the forwarding and logging take effect
 * only through a reference typed as this class; calls through the base class or its interfaces
 * reach the inherited dictionary.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;

namespace Pelberia.Themes.Avalonia;

public class ResourceFileWriter : ResourceDictionary
{
    private readonly string              _styleFileName;
    private          IResourceDictionary _resourceDictionaryImplementation;

    /// <summary>
    /// Constructing has file side effects: the folder is created if needed, and any file already at
    /// the path is removed.
    /// </summary>
    public ResourceFileWriter(IResourceDictionary resourceDictionaryImplementation, string styleFileName = "C:\\Temp\\Themes.axaml")
    {
        _styleFileName                  = styleFileName;
        var styleDirectory = Path.GetDirectoryName(_styleFileName);
        // A bare file name gives no directory part, so no folder is created and the file lands in
        // the current directory.
        if (!string.IsNullOrEmpty(styleDirectory))
        {
            Directory.CreateDirectory(styleDirectory);
        }
        File.Delete(_styleFileName);
        _resourceDictionaryImplementation = resourceDictionaryImplementation;
    }

    public new bool TryGetResource(object key, ThemeVariant? theme, out object? value)
    {
        return _resourceDictionaryImplementation.TryGetResource(key, theme, out value);
    }

    public new bool HasResources => _resourceDictionaryImplementation.HasResources;

    public new void AddOwner(IResourceHost owner)
    {
        _resourceDictionaryImplementation.AddOwner(owner);
    }

    public new void RemoveOwner(IResourceHost owner)
    {
        _resourceDictionaryImplementation.RemoveOwner(owner);
    }

    public new IResourceHost? Owner => _resourceDictionaryImplementation.Owner;

    public new event EventHandler? OwnerChanged
    {
        add => _resourceDictionaryImplementation.OwnerChanged += value;
        remove => _resourceDictionaryImplementation.OwnerChanged -= value;
    }


    public new IEnumerator<KeyValuePair<object, object?>> GetEnumerator()
    {
        return _resourceDictionaryImplementation.GetEnumerator();
    }

    public new void Add(KeyValuePair<object, object?> item)
    {
        _resourceDictionaryImplementation.Add(item);
    }

    public new void Clear()
    {
        _resourceDictionaryImplementation.Clear();
    }

    public new bool Contains(KeyValuePair<object, object?> item)
    {
        return _resourceDictionaryImplementation.Contains(item);
    }

    public new void CopyTo(KeyValuePair<object, object?>[] array, int arrayIndex)
    {
        _resourceDictionaryImplementation.CopyTo(array, arrayIndex);
    }

    public new bool Remove(KeyValuePair<object, object?> item)
    {
        // The cast selects the collection overload, which removes only when both key and value
        // match, unlike Remove(object key) below, which removes by key alone.
        return ((ICollection<KeyValuePair<object, object?>>)_resourceDictionaryImplementation).Remove(item);
    }

    public new int Count => _resourceDictionaryImplementation.Count;

    public new bool IsReadOnly => _resourceDictionaryImplementation.IsReadOnly;

    public new void Add(object key, object? value)
    {
        _resourceDictionaryImplementation.Add(key, value);
    }

    public new bool ContainsKey(object key)
    {
        return _resourceDictionaryImplementation.ContainsKey(key);
    }

    public new bool Remove(object key)
    {
        return _resourceDictionaryImplementation.Remove(key);
    }

    public new bool TryGetValue(object key, out object? value)
    {
        return _resourceDictionaryImplementation.TryGetValue(key, out value);
    }

    public new object? this[object key]
    {
        get => _resourceDictionaryImplementation[key];
        set
        {
            // Every set appends a new line, so setting the same key twice leaves two elements in
            // the file while the dictionary keeps only the last value.
            AppendStyle(key.ToString(), value);
            _resourceDictionaryImplementation[key] = value;
        }
    }

    public new ICollection<object> Keys => _resourceDictionaryImplementation.Keys;

    public new ICollection<object?> Values => _resourceDictionaryImplementation.Values;

    public new IList<IResourceProvider> MergedDictionaries => _resourceDictionaryImplementation.MergedDictionaries;

    public IDictionary<ThemeVariant, IThemeVariantProvider> ThemeDictionaries => _resourceDictionaryImplementation.ThemeDictionaries;

    public void AppendStyle(string key, string styleKey, object styleValue)
    {
        // Key "Accent", element "SolidColorBrush" and text "#FF0000FF" give <SolidColorBrush
        // x:Key="Accent">#FF0000FF</SolidColorBrush> plus a newline; only such elements are
        // written, one per line, with no root element around them.
        File.AppendAllText(_styleFileName, $"<{styleKey} x:Key=\"{key}\">{styleValue}</{styleKey}>" + Environment.NewLine);
    }

    private void AppendStyle(string key, object value)
    {
        GetValueString(value, out var styleKey, out var styleValue);
        // Only the StreamGeometry case yields no element name, so geometries are stored in the
        // dictionary but not written here.
        if (!string.IsNullOrEmpty(styleKey))
        {
            AppendStyle(key, styleKey, styleValue);
        }
    }

    private void GetValueString(object value, out string styleKey, out string styleValue)
    {
        switch (value)
        {
            case Color typedValue:
                styleKey   = nameof(Color);
                styleValue = typedValue.ToString();
                break;
            case SolidColorBrush typedValue:
                styleKey   = nameof(SolidColorBrush);
                styleValue = typedValue.ToString();
                break;
            case FontFamily typedValue:
                styleKey   = nameof(FontFamily);
                styleValue = typedValue.Name;
                break;
            case FontWeight typedValue:
                styleKey   = nameof(FontWeight);
                styleValue = typedValue.ToString();
                break;
            // Callers that want a geometry in the file pass its path text to the public
            // AppendStyle overload instead.
            case StreamGeometry typedValue:
                styleKey = null;
                styleValue = null;
                break;
            case Thickness typedValue:
                styleKey   = nameof(Thickness);
                styleValue = typedValue.ToString();
                break;
            // Invariant culture keeps "." as the decimal separator whatever the machine's locale,
            // so 16.5 is written as "16.5" and never "16,5".
            case double typedValue:
                styleKey   = "system:Double";
                styleValue = typedValue.ToString(CultureInfo.InvariantCulture);
                break;
            // Any other type, such as an int or a string, is written with "???" as both element
            // name and text.
            default:
                styleKey   = "???";
                styleValue = "???";
                break;
        }
    }
}
