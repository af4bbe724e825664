using System.Collections.Generic;

namespace Pelberia.Client;

/// <summary>
/// Simple mutable dictionary-based property bag used as API request/response bag.
/// </summary>
public class PropertyBag
{
    private Dictionary<string, object> _dict = new();

    /// <summary>
    /// Gets a value by key, returning its default if not found.
    /// </summary>
    /// <typeparam name="T">Target type.</typeparam>
    /// <param name="key">Dictionary key.</param>
    /// <returns>Stored value or default.</returns>
    public T Get<T>(string key)
    {
        // A null key throws ArgumentNullException from the dictionary.
        if (!_dict.ContainsKey(key))
        {
            return default;
        }

        // A stored value of another type throws InvalidCastException here; a stored null unboxes
        // only for reference or nullable T.
        return (T)_dict[key];
    }

    /// <summary>
    /// Adds or updates a key-value pair in the bag.
    /// </summary>
    /// <typeparam name="T">Value type.</typeparam>
    /// <param name="key">Key.</param>
    /// <param name="value">Value to store.</param>
    public void AddOrUpdate<T>(string key, T value)
    {
        // Duplicate keys overwrite rather than throw, so the last write wins.
        if (_dict.ContainsKey(key))
        {
            _dict[key] = value;
        }
        else
        {
            _dict.Add(key, value);
        }
    }
}
