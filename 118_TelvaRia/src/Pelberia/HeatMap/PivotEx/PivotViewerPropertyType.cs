/*
 * Kinds of pivot viewer property: date-time, decimal, text, link or custom.
 */
namespace Pelberia.HeatMap.PivotEx;

public enum PivotViewerPropertyType
{
    DateTime,
    Decimal,
    Text,
    Link,
    Custom
}
