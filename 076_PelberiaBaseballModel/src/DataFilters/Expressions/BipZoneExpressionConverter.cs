using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model.DataFilters.Expressions;

/// <summary>
/// Converts a ball-in-play zone filter into a field-zone list, always paired with the last-pitch
/// condition.
/// </summary>
internal sealed class BipZoneExpressionConverter : IDataFilterExpressionConverter<BipZoneFilter, DataFilterStringExpression>
{
    public DataFilterStringExpression? GetExpression(BipZoneFilter filter, FilterExpressionContext context = FilterExpressionContext.Default)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

        // An empty filter yields null so the parent converter can skip it instead of joining an
        // empty clause.
        if (filter.IsEmpty)
            return null;

        // Zones from options and from explicit ids can overlap; Distinct and OrderBy give one
        // sorted list, so the same selection always builds the same string.
        var fieldZones = filter.BipZoneByOption.GetFieldZones()
            .Concat(filter.BipZoneById.GetFieldZones())
            .Distinct()
            .OrderBy(x => x)
            .ToArray();
        return DataFilterStringExpression.And(GetPitchPropertiesExpression(), DataFilterStringExpression.Build("fieldzone", fieldZones));
    }

    // This is needed to join the pitches with the bip median projectile location (Live or Prj).
    // Without this it calls the Pitch player table as many times as the batted ball was tracked, and the
    // query runtime would exponentially increase.
    private static string GetPitchPropertiesExpression()
    {
        return DataFilterStringExpression.Build<string>("lastpitch", "true");
    }
}

file static class BipZoneFilterExtensions
{
    /// <summary>
    /// Each selected facet maps to exactly one field zone.
    /// </summary>
    public static int[] GetFieldZones(this BipZoneByIdFilter filter)
    {
        return filter.AllFacets
            .Where(f => f.IsSelected)
            .Cast<ISelectableModel<FieldZone>>()
            .Select(f => BipZoneFilter.MapFieldZones(f.Model))
            .Cast<int>()
            .ToArray();
    }
    
    /// <summary>
    /// One option can expand to several field zones through BipZoneOptionMap; an option missing
    /// from that map throws.
    /// </summary>
    public static int[] GetFieldZones(this BipZoneByOptionFilter filter)
    {
        return filter.AllFacets
            .Where(f => f.IsSelected)
            .Cast<ISelectableModel<BipZoneOption>>()
            .SelectMany(f => BipZoneFilter.BipZoneOptionMap[f.Model])
            .Select(BipZoneFilter.MapFieldZones)
            .Cast<int>()
            .ToArray();
    }
}
