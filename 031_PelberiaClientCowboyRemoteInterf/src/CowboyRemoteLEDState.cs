/*
 * Lists the three LED modes, with explicit numeric values 0 to 2.
 */
namespace Pelberia.Client.CowboyRemote.Interfaces
{
    public enum CowboyRemoteLEDState
    {
        Off = 0,
        On = 1,
        Flashing = 2,
    }
}
