/*
 * Gives the remote's buttons distinct single-bit values, except buttonLaserON, which is zero, so
 * pressed buttons can be combined with bitwise OR into one mask.
 */
namespace Pelberia.Client.CowboyRemote.Interfaces
{
    public enum ButtonMasks 
    {
        buttonREW = 0x0001,
        buttonRPLAY = 0x0002,
        buttonPLAY = 0x0004,
        buttonFF = 0x0008,
        buttonSLOMO = 0x0010,
        buttonSTILL = 0x0020,
        buttonFRAME = 0x0040,
        buttonSTOP = 0x0080,
        buttonLittleRound0 = 0x0100,
        buttonLittleRound1 = 0x0200,
        buttonLittleRound2 = 0x0400,
        buttonNextPlay = 0x1000,
        buttonPrevPlay = 0x2000,
        buttonLaser = 0x4000,
        buttonLaserON = 0,
    }
}
