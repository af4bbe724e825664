/*
 * Each value equals the zone count in its name, and None is zero.
 */
namespace Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;

public enum ShotChartZoning
{
    None = 0,
    Zones11 = 11,
    Zones16 = 16,
    Zones32 = 32,
}
