/*
 * Carries a laser on or off flag, set once through the constructor.
 */
using System;

namespace Pelberia.Client.CowboyRemote.Interfaces
{
    public class CowboyRemoteLaserEventArgs : EventArgs
    {
        public bool LaserON { get; private set; }
        public CowboyRemoteLaserEventArgs(bool laserOn)
        {
            LaserON = laserOn;
        }
    }
}
