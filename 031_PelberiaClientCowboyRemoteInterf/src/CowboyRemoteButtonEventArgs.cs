/*
 * Carries the pressed button to ButtonDown handlers; the value is fixed at construction.
 */
using System;

namespace Pelberia.Client.CowboyRemote.Interfaces
{
    public class CowboyRemoteButtonEventArgs : EventArgs
    {
        public CowboyRemoteButton Button { get; private set; }

        public CowboyRemoteButtonEventArgs(CowboyRemoteButton button)
        {
            Button = button;
        }
    }
}
