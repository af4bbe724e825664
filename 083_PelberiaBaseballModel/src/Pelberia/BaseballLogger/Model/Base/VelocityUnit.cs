/*
 * Picks mph (0) or km/h (1); an unset value means mph.
 */
namespace Pelberia.BaseballLogger.Model.Base
{
    public enum VelocityUnit
    {
        MPH = 0,
        KPH = 1
    }
}
