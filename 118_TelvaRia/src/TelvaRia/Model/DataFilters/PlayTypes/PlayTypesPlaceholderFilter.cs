/*
 * Declares a StubFilter subclass whose only member of its own is the display name "Play Types".
 */
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;
using TelvaRia.Model.DataFilters.PlayTypes;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.PlayTypes
{
    public class PlayTypesPlaceholderFilter
        : StubFilter<PlayTypesPlaceholderFilter>
    {
        public override string Name => "Play Types";
    }
}
