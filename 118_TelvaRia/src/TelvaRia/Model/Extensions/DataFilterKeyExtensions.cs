using System;
using System.Reflection;
using TelvaRia.Model.DataFilters;

namespace TelvaRia.Model.Extensions;

public static class DataFilterKeyExtensions
{
  /// <summary>
  /// The key a filter type is registered and saved under: its [DataFilterKey]; null when it has none.
  /// </summary>
  public static string? GetFilterRegistrationKey(this Type filterType) => filterType.GetCustomAttribute<DataFilterKeyAttribute>()?.Key;
}
