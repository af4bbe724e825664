using System.Collections.Generic;

namespace Pelberia.Baseball.Core.Services;

/// <remarks>
///   This class supports caching intermediate results when requesting multiple filter items related to the same entity.
/// </remarks>
public sealed class DataProviderCache
{
  private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

  /// <summary>
  /// Setting an existing key replaces the earlier value.
  /// </summary>
  internal void Set<T>(string key, T value) => _values[key] = value!;

  /// <summary>
  /// A missing key returns default(T), which for a value type is indistinguishable from a stored
  /// zero. A stored value of another type makes the cast throw.
  /// </summary>
  internal T Get<T>(string key)
  {
    if (!_values.TryGetValue(key, out var value))
      return default!;
    return (T) value!;
  }

  /// <summary>
  /// Clear between requests so results for one entity are not served for another.
  /// </summary>
  internal void Clear() => _values.Clear();
}
