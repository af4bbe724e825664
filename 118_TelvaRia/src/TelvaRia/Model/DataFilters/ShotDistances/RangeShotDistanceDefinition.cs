/*
 * Range definition for one shot-distance band, tagged with the RangeType that identifies that
 * band.
 */
using Newtonsoft.Json;

using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.ShotDistances
{
    public class RangeShotDistanceDefinition : RangeDefinitionBase
    {
        public RangeType RangeType { get; set; }
    }
}
