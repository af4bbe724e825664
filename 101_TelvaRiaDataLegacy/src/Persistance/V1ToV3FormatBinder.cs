/*
 * Resolves type names found in older serialized report filters to the legacy model types, for
 * reading only. The assembly name is ignored, and each incoming type name is matched by substring
 * against the list in order.
 */
using Newtonsoft.Json.Serialization;
using TelvaRia.Model.Legacy.DataFilters.Persistance;

namespace TelvaRia.Data.Legacy.Persistance;

public class V1ToV3FormatBinder : ISerializationBinder
{
    List<(string name, Type type)> _mapping;

    public V1ToV3FormatBinder()
    {
        // Order matters because the first entry whose name occurs anywhere in the incoming type
        // name wins. The generic constant expression entry sits above IFilterEntity because its
        // name also contains IFilterEntity. CompositePlayTypeEntity sits above PlayTypeEntity
        // because "CompositePlayTypeEntity" contains both. Tag is last, so it matches any name
        // containing "Tag" that no earlier entry took.
        _mapping =
        [
            ("SerializableReportFilter", typeof(SerializableReportFilter)),
            ("GamesFilter", typeof(GamesFilter)),
            ("Identifier", typeof(Identifier)),
            ("ExpressionPlaceholder", typeof(ExpressionPlaceholder)),
            ("BinaryExpression", typeof(BinaryExpressionLegacy)),
            ("ConstantExpression`1[[Synergy.CustomReportsModel.Filters.Entities.IFilterEntity", typeof(ConstantExpressionLegacy<IFilterEntity>)),
            ("IFilterEntity", typeof(IFilterEntity)),
            ("CompositeFilterEntity", typeof(CompositeFilterEntity)),
            ("LineupTracker", typeof(LineupTracker)),
            ("BallHandler", typeof(BallHandler)),
            ("CompositePlayTypeEntity", typeof(CompositePlayTypeEntity)),
            ("PlayTypeEntity", typeof(PlayTypeEntity)),
            ("GenericFilterEntity", typeof(GenericFilterEntity)),
            ("PlayResult", typeof(PlayResult)),
            ("ShotDistance", typeof(ShotDistance)),
            ("ShotType", typeof(ShotType)),
            ("GameFilterEntity", typeof(GameFilterEntity)),
            ("DefensivePlayerFilter", typeof(DefensivePlayerFilterEntity)),
            ("PeriodFilterEntity", typeof(PeriodFilterEntity)),
            ("SpreadFilterEntity", typeof(SpreadFilterEntity)),
            ("Tag", typeof(Tag)),
        ];
    }

    /// <summary>
    /// For example, a type name containing "BinaryExpression" binds to BinaryExpressionLegacy
    /// whatever namespace or assembly text surrounds it.
    /// </summary>
    public Type BindToType(string assemblyName, string typeName)
    {
        (string name, Type type) mapItem = _mapping.FirstOrDefault(i => typeName.Contains(i.name));
        if (mapItem != default)
        {
            return mapItem.type;
        }

        // A name that matches no entry returns null even though the return type is not nullable.
        return null!;
    }

    public void BindToName(Type serializedType, out string assemblyName, out string typeName)
    {
        // Writing type names is unsupported, so this binder can serve only deserialization.
        throw new NotSupportedException();
    }
}
