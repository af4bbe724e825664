/*
 * Adds fallbacks to IDictionary lookups: a missing key yields a value computed from the key, a
 * fixed value, or default(TValue). The two simpler overloads go through the callback overload, so
 * each lookup does one TryGetValue.
 */
namespace Pelberia.Client.Extensions;

public static class DictionaryExtensions
{
    public static TValue GetValueOrDefault<TKey, TValue>(
        this IDictionary<TKey, TValue> dictionary, TKey key,
        Func<TKey, TValue> defaultValueCallback) =>
        dictionary.TryGetValue(key, out var value) ? value : defaultValueCallback(key);

    public static TValue GetValueOrDefault<TKey, TValue>(
        this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue) =>
        dictionary.GetValueOrDefault(key, _ => defaultValue);

    public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) =>
        dictionary.GetValueOrDefault(key, default(TValue)!);
}
