/*
 * Maps an x, y point to a field zone, given whether the game is baseball.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model
{
    public interface IFieldZoneCalculator
    {
        FieldZone CalculateFieldZone(bool isBaseball, double x, double y);
    }
}
