/*
 * Turns text lines from a remote reader service into button events. The constructor subscribes to
 * the service's output and starts it. Each line is parsed as an integer bit mask, each set bit
 * tested below becomes a button, and one ButtonDown event is raised per button in ascending bit
 * order. Dispose unsubscribes and disposes the service.
 */
using System;
using System.Collections.Generic;
using Pelberia.Client.CowboyRemote.Interfaces;
using Serilog;
using HIDKey = Pelberia.Client.CowboyRemote.Interfaces.CowboyRemoteButton;

namespace Pelberia.Client.CowboyRemote.Mac
{
    public class CowboyRemote : ICowboyRemote
    {
        private readonly ICowboyRemoteReaderService _cowboyRemoteService;

        public event EventHandler<CowboyRemoteButtonEventArgs> ButtonDown;
        public event EventHandler<CowboyRemoteLEDEventArgs> LEDStateChanged;

        public CowboyRemote(ICowboyRemoteReaderService cowboyRemoteService)
        {
            _cowboyRemoteService = cowboyRemoteService;
            // Subscribing before RunMonitor means no output line can arrive before the handler is
            // attached.
            _cowboyRemoteService.ButtonPressed += OnButtonPressed;
            _cowboyRemoteService.RunMonitor();
        }

        private void OnButtonPressed(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            Log.Debug("Receiving {CowboyKey}", e.Data);
            // Non-numeric lines, and the null data sent when the output stream closes, are dropped
            // here.
            if (!Int32.TryParse(e.Data, out int keysState))
                return;

            // Zero or negative values carry no pressed button and raise nothing.
            if (keysState < 1)
                return;

            var decodedKeys = TryMapMaskToButtons(keysState);
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            var handler = ButtonDown;

            if (handler != null)
            {
                // The mask is decoded lazily during this loop; for example 5 (0x001 | 0x004)
                // raises One, then Up.
                foreach (var key in decodedKeys)
                {
                    handler(this, new CowboyRemoteButtonEventArgs(key));
                }
            }
        }

        public void SetLEDState(CowboyRemoteButton ledButton, CowboyRemoteLEDState ledState)
        {
        }

        public void Dispose()
        {
            if (_cowboyRemoteService != null)
            {
                // Unsubscribing first stops events from arriving while the service shuts down.
                _cowboyRemoteService.ButtonPressed -= OnButtonPressed;
                _cowboyRemoteService.Dispose();
            }
        }

        /// <summary>
        /// Bits with no test below, such as 0x800, are ignored.
        /// </summary>
        private IEnumerable<HIDKey> TryMapMaskToButtons(int keysState)
        {
            if ((keysState & 0x001) > 0) // 0x001
                yield return HIDKey.One;

            if ((keysState & 0x002) > 0) // 0x002
                yield return HIDKey.Two;

            if ((keysState & 0x004) > 0) // 0x004 (Up)
                yield return HIDKey.Up;

            if ((keysState & 0x008) > 0) // 0x008 (Stop)
                yield return HIDKey.Stop;

            if ((keysState & 0x010) > 0) // 0x010 (Right)
                yield return HIDKey.Right;

            if ((keysState & 0x020) > 0) // 0x020 (Left)
                yield return HIDKey.Left;

            if ((keysState & 0x040) > 0) // 0x040 (Down)
                yield return HIDKey.Down;

            if ((keysState & 0x080) > 0) // 0x080 (Env)
                yield return HIDKey.Envelope;

            if ((keysState & 0x100) > 0) // 0x100 (Play)
                yield return HIDKey.Play;

            if ((keysState & 0x200) > 0) // 0x200 (Pause)
                yield return HIDKey.Pause;

            if ((keysState & 0x400) > 0) // 0x400
                yield return HIDKey.Record;

            if ((keysState & 0x1000) > 0) // 0x1000 (Vol+)
                yield return HIDKey.VolumeUp;

            if ((keysState & 0x2000) > 0) // 0x2000 (Vol-)
                yield return HIDKey.VolumeDown;

            if ((keysState & 0x4000) > 0) // 0x4000
                yield return HIDKey.Mute;
        }

    }
}
