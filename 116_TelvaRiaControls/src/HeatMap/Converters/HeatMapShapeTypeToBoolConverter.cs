/*
 * Maps HeatMapShapeType to a bool through EnumToBoolConverter, with Hexagon as true and Circle as
 * false.
 */
using TelvaRia.Controls.Converters;
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap.Converters
{
    public class HeatMapShapeTypeToBoolConverter : EnumToBoolConverter<HeatMapShapeType>
    {
        protected override HeatMapShapeType TrueValue => HeatMapShapeType.Hexagon;
        protected override HeatMapShapeType FalseValue => HeatMapShapeType.Circle;
    }
}
