/*
 * Describes an LED change for LEDStateChanged handlers: which button, and its new and old states.
 */
using System;

namespace Pelberia.Client.CowboyRemote.Interfaces
{
    public class CowboyRemoteLEDEventArgs : EventArgs
    {
        public CowboyRemoteButton LEDButton { get; private set; }
        public CowboyRemoteLEDState LEDNewState { get; private set; }
        public CowboyRemoteLEDState LEDOldState { get; private set; }

        /// <summary>
        /// The new state comes before the old one; both share one type, so swapped arguments still
        /// compile.
        /// </summary>
        public CowboyRemoteLEDEventArgs(CowboyRemoteButton ledButton,
        CowboyRemoteLEDState ledNewState,
        CowboyRemoteLEDState ledOldState)
        {
            LEDButton = ledButton;
            LEDNewState = ledNewState;
            LEDOldState = ledOldState;
        }
    }
}
