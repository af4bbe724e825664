/*
 * Contract for a disposable source of raw remote output lines.
 */
using System;
using System.Diagnostics;

namespace Pelberia.Client.CowboyRemote.Mac
{
    public interface ICowboyRemoteReaderService : IDisposable
    {
        event DataReceivedEventHandler ButtonPressed;
        void RunMonitor();
    }
}
