
/*
 * Names the pitcher's delivery; Unknown is the value of an unset field.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum PitchDelivery
    {
        Unknown,
        WindUp,
        Stretch,
        Irregular,
    }
}
