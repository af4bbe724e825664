/*
 * Reflection and bit helpers for enums, plus fixed mappings from groupings and heat-map settings
 * to column names and yes/no answers. Every attribute lookup goes through GetAttributes, which
 * finds the enum member whose name matches ToString and reads only the attributes declared on it
 * directly. Flag tests go through IsAnyFlagSet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Utilities;
using TelvaRia.Model.Utils;
using Pelberia.Controls.HeatMap.Contracts;
using TelvaRia.Model.HeatMap.Contracts;

namespace TelvaRia.Model.Extensions;

public static class EnumExtensions
{
  public static IEnumerable<T> GetSelectedFlags<T>(this T flags) where T : Enum
  {
    // Yields every defined value that shares at least one bit with flags. A zero-valued member is
    // never yielded, while a composite member is yielded on any overlap.
    foreach (Enum @group in Enum.GetValues(flags.GetType()))
    {
      if (((Enum)(object)flags).IsAnyFlagSet(@group))
      {
        yield return (T)(object)@group;
      }
    }
  }

  public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
  {
    T[] array = enumVal.GetAttributes(typeof(T)).Cast<T>().ToArray();
    // Returns null when the member has no such attribute, and the first one when it has several.
    return array.Length == 0 ? null : array[0];
  }

  public static bool HasAttributes<T>(this Enum enumVal) where T : Attribute => enumVal.GetAttributes(typeof(T)).Length != 0;

  /// <summary>
  /// The Pcla flag is checked first. When it is set, only the PCLA attribute counts, even if Mgsc
  /// is also set.
  /// </summary>
  public static bool HasComponentAttribute(this Enum enumVal, AppComponent appComponent) => appComponent.HasFlag(AppComponent.Pcla)
      ? enumVal.HasAttributes<PCLAFilterAttribute>()
      : appComponent.HasFlag(AppComponent.Mgsc) && enumVal.HasAttributes<MGSCFilterAttribute>();

  /// <summary>
  /// GetName reads the DisplayAttribute resolved through this file's imports, while GetApiEnumName
  /// reads the DataAnnotations one.
  /// </summary>
  public static string? GetName<T>(this T enumValue) where T : Enum => enumValue.GetAttributeOfType<DisplayAttribute>().Name;
  public static string? GetApiEnumName<T>(this T enumValue) where T : Enum => enumValue.GetAttributeOfType<System.ComponentModel.DataAnnotations.DisplayAttribute>().Name;

  public static bool IsAnyFlagSet<TEnum>(this TEnum value, TEnum flags) where TEnum : Enum
  {
    // Both values pass through Convert.ToInt32, so an enum value outside the int range throws
    // OverflowException.
    var flagsValue = Convert.ToInt32(value);
    var flagOperandsValue = Convert.ToInt32(flags);
    return (flagsValue & flagOperandsValue) != 0;
  }

  public static string ToColumnName(this ExpressionGrouping column)
  {
    switch (column)
    {
      // This overload maps only Default and RootPlayer; every other grouping throws.
      case ExpressionGrouping.Default: return "player";
      case ExpressionGrouping.RootPlayer: return "rootplayer";
      default: throw new NotSupportedException($"{column} not supported.");
    }
  }

  public static string ToColumnName(this ExpressionGrouping column, bool defensive, bool useNumericPlayerId = false)
  {
    switch (column)
    {
      // useNumericPlayerId is checked first, so it wins over the defensive choice for Default.
      case ExpressionGrouping.Default when useNumericPlayerId: return "pplayer";
      case ExpressionGrouping.Default when defensive: return "defensiveplayer";
      case ExpressionGrouping.Default when !defensive: return "offensiveplayer";
      case ExpressionGrouping.RootPlayer: return "rootplayer";
      case ExpressionGrouping.Game: return "game";
      case ExpressionGrouping.Team: return "team";
      // Lineup, like Default, splits on defensive, while Game, Team and RootPlayer ignore both
      // flags.
      case ExpressionGrouping.Lineup when defensive: return "defensivelineup";
      case ExpressionGrouping.Lineup when !defensive: return "offensivelineup";
      default: throw new NotSupportedException($"{column} not supported.");
    }
  }

  /// <summary>Templates that show the zones' default figures.</summary>
  public static bool HaveDefaults(this ZoneTemplateType type) =>
    type is ZoneTemplateType.Default or ZoneTemplateType.DefaultWithLeagueAverage
      or ZoneTemplateType.Shooting or ZoneTemplateType.ShootingLeagueAverage;

  /// <summary>Templates that compare with the league average.</summary>
  public static bool IsLeagueAverage(this ZoneTemplateType type) =>
    type is ZoneTemplateType.NoDetailsWithLeagueAverage or ZoneTemplateType.DefaultWithLeagueAverage
      or ZoneTemplateType.ShootingLeagueAverage or ZoneTemplateType.ShootingWithoutDefaults_LeagueAverage;

  public static bool IsShootingZones(this HeatMapShowType showType) =>
    showType == HeatMapShowType.ShootingMainZones ||
    showType == HeatMapShowType.ShootingZones ||
    showType == HeatMapShowType.ShootingSubZones;

  private static object[] GetAttributes(this Enum enumVal, Type attributeType) => enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(attributeType, false);
}
