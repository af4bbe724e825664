/*
 * Enumerates decimal place counts from zero to three, with default underlying values 0 to 3.
 */
namespace Pelberia.Client;

public enum DurationDecimalPlaces
{
    Zero,
    One,
    Two,
    Three
}
