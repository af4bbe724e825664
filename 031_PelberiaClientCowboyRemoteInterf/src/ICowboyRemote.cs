/*
 * Defines a disposable remote that reports button presses and LED changes through events and takes
 * requests to set LED states.
 */
using System;

namespace Pelberia.Client.CowboyRemote.Interfaces
{
    public interface ICowboyRemote : IDisposable
    {
        event EventHandler<CowboyRemoteButtonEventArgs> ButtonDown;
        event EventHandler<CowboyRemoteLEDEventArgs> LEDStateChanged;
        void SetLEDState(CowboyRemoteButton ledButton, CowboyRemoteLEDState ledState);
    }
}
