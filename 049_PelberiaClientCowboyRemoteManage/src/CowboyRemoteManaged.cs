/*
 * Wraps a HID remote so that callers get button presses and LED changes as events and can set each
 * button's LED. A background monitor loop connects to the device, reads input reports and hands
 * them to ProcessInputReport. ProcessInputReport compares the new button and LED bits with cached
 * masks and raises events for the differences. SetLEDState changes the same cached LED masks and
 * writes them to the device. _sync guards the three masks, and a lost connection clears all of
 * them to zero. Dispose cancels the loop, waits for it, then closes the connection.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using HidSharp;
using Pelberia.Client.CowboyRemote.Interfaces;

namespace Pelberia.Client.CowboyRemote.Managed
{
    public sealed class CowboyRemoteManaged : ICowboyRemote
    {
        public event EventHandler<CowboyRemoteButtonEventArgs> ButtonDown;
        public event EventHandler<CowboyRemoteLEDEventArgs> LEDStateChanged;

        /// <summary>
        /// Guards _buttonState, _ledOnMask and _ledFlashMask. The monitor thread and callers of
        /// SetLEDState both change these masks.
        /// </summary>
        private readonly object _sync = new object();
        /// <summary>
        /// Held around both the mask update and the device write, so that concurrent SetLEDState
        /// calls send their masks in the order they were applied. The lock order is _writeSync
        /// first, then _sync.
        /// </summary>
        private readonly object _writeSync = new object();
        private readonly CancellationTokenSource _disposeCts;
        private readonly CowboyRemoteUsbConnection _connection;
        private readonly Task _worker;

        /// <summary>
        /// Bits follow CowboyRemoteProtocol.ButtonMap, while the two LED masks follow LedMap. A bit
        /// set in the flash mask but not in the on mask reads as Off.
        /// </summary>
        private ushort _buttonState;
        private ushort _ledOnMask;
        private ushort _ledFlashMask;

        public CowboyRemoteManaged(TimeSpan? reconnectDelay = null)
            : this(true, reconnectDelay)
        {
        }

        /// <summary>
        /// With startWorker false, no background loop runs and reports only arrive through
        /// ProcessInputReportForTest. _worker is then already complete, so Dispose returns without
        /// waiting.
        /// </summary>
        internal CowboyRemoteManaged(bool startWorker, TimeSpan? reconnectDelay = null)
        {
            _disposeCts = new CancellationTokenSource();
            _connection = new CowboyRemoteUsbConnection();
            TimeSpan resolvedReconnectDelay = reconnectDelay ?? TimeSpan.FromMilliseconds(750);

            if (startWorker)
            {
                var monitorLoop = new CowboyRemoteMonitorLoop(
                    EnsureConnected,
                    TryReadAndProcess,
                    OnConnectionLost,
                    resolvedReconnectDelay);

                // The loop runs on the thread pool until _disposeCts is cancelled.
                _worker = Task.Run(() => monitorLoop.RunAsync(_disposeCts.Token));
            }
            else
            {
                _worker = Task.CompletedTask;
            }
        }

        public void SetLEDState(CowboyRemoteButton ledButton, CowboyRemoteLEDState ledState)
        {
            // Buttons with no entry in LedMap are ignored silently, with no write and no event.
            if (!CowboyRemoteProtocol.TryGetLedBit(ledButton, out ushort ledBit))
                return;

            CowboyRemoteLEDState previousState;
            ushort ledOnMask;
            ushort ledFlashMask;

            lock (_writeSync)
            {
                lock (_sync)
                {
                    previousState = CowboyRemoteProtocol.GetLedState(_ledOnMask, _ledFlashMask, ledBit);
                    CowboyRemoteProtocol.ApplyLedState(ledState, ledBit, ref _ledOnMask, ref _ledFlashMask);
                    ledOnMask = _ledOnMask;
                    ledFlashMask = _ledFlashMask;
                }

                // A failed write invalidates the connection and zeroes the cached masks, so the
                // monitor loop reconnects on its next pass.
                if (!_connection.TrySetLeds(ledOnMask, ledFlashMask))
                {
                    OnConnectionLost();
                }
            }

            // Raised after both locks are released. The device is written even when the state is
            // unchanged, but no event fires then.
            if (previousState != ledState)
            {
                LEDStateChanged?.Invoke(this, new CowboyRemoteLEDEventArgs(ledButton, ledState, previousState));
            }
        }

        public void Dispose()
        {
            // Cancelling ends the loop at its next check. It also makes a pending reconnect delay
            // throw, which can surface from Wait as an AggregateException. Wait is capped at 3
            // seconds, while a single read blocks for at most 250 ms.
            _disposeCts.Cancel();
            try
            {
                _worker.Wait(TimeSpan.FromSeconds(3));
            }
            catch (AggregateException)
            {
                // Ignore shutdown errors.
            }

            // Closed after the worker has stopped or the wait has timed out.
            _connection.Dispose();
            _disposeCts.Dispose();
        }

        private bool EnsureConnected()
        {
            return _connection.EnsureConnected();
        }

        private bool TryReadAndProcess()
        {
            // Sized to the device's largest input report, or 8 bytes when no device is open or its
            // report is shorter.
            var report = new byte[_connection.GetInputReportLengthOrDefault(8)];

            if (!_connection.TryReadReport(report, out int bytesRead))
            {
                return false;
            }

            // Zero bytes means the read timed out; the connection is still good and there is
            // nothing to parse.
            if (bytesRead > 0)
            {
                ProcessInputReport(report, bytesRead);
            }

            return true;
        }

        /// <summary>
        /// No events are raised for the reset. Because _buttonState is zeroed, any button still
        /// held when the next report arrives fires ButtonDown again.
        /// </summary>
        private void OnConnectionLost()
        {
            _connection.Invalidate();

            lock (_sync)
            {
                _buttonState = 0;
                _ledOnMask = 0;
                _ledFlashMask = 0;
            }
        }

        private void ProcessInputReport(byte[] report, int bytesRead)
        {
            if (bytesRead < 2)
                return;

            ProcessInputReport(report, bytesRead, _connection.HasExtendedButtons);
        }

        internal void ProcessInputReportForTest(byte[] report, int bytesRead, bool hasExtendedButtons)
        {
            ProcessInputReport(report, bytesRead, hasExtendedButtons);
        }

        /// <summary>
        /// Byte 0 is skipped by the parser, so at least one data byte is required. Events are
        /// raised after the lock is released, so handlers run with no lock held.
        /// </summary>
        private void ProcessInputReport(byte[] report, int bytesRead, bool hasExtendedButtons)
        {
            if (bytesRead < 2)
                return;

            ushort previousButtonState;
            ushort newButtonState;
            ushort previousLedOnMask;
            ushort previousLedFlashMask;
            ushort newLedOnMask;
            ushort newLedFlashMask;

            lock (_sync)
            {
                previousButtonState = _buttonState;
                previousLedOnMask = _ledOnMask;
                previousLedFlashMask = _ledFlashMask;

                CowboyRemoteProtocol.ParseInputReport(
                    report,
                    bytesRead,
                    hasExtendedButtons,
                    _ledOnMask,
                    _ledFlashMask,
                    out newButtonState,
                    out newLedOnMask,
                    out newLedFlashMask);

                _buttonState = newButtonState;
                _ledOnMask = newLedOnMask;
                _ledFlashMask = newLedFlashMask;
            }

            EmitButtonDownEvents(previousButtonState, newButtonState);
            EmitLedEvents(previousLedOnMask, previousLedFlashMask, newLedOnMask, newLedFlashMask);
        }

        private void EmitButtonDownEvents(ushort previousButtonsMask, ushort currentButtonsMask)
        {
            // Rising edges only, so releases raise nothing. For example, previous 0x0001 and
            // current 0x0003 give pressed 0x0002, which raises one event for Down.
            ushort pressedBits = (ushort)(currentButtonsMask & ~previousButtonsMask);
            if (pressedBits == 0)
                return;

            // Events fire in ButtonMap order. Bits 0x0800 and 0x8000 have no mapping and are
            // ignored.
            foreach (var mapping in CowboyRemoteProtocol.ButtonMap)
            {
                if ((pressedBits & mapping.BitMask) != 0)
                {
                    ButtonDown?.Invoke(this, new CowboyRemoteButtonEventArgs(mapping.Button));
                }
            }
        }

        /// <summary>
        /// Each mapped LED is compared on its own. For example, old on 0x0080 / flash 0 and new on
        /// 0x0080 / flash 0x0080 report Up changing from On to Flashing.
        /// </summary>
        private void EmitLedEvents(ushort oldOnMask, ushort oldFlashMask, ushort newOnMask, ushort newFlashMask)
        {
            foreach (var mapping in CowboyRemoteProtocol.LedMap)
            {
                var previousState = CowboyRemoteProtocol.GetLedState(oldOnMask, oldFlashMask, mapping.BitMask);
                var currentState = CowboyRemoteProtocol.GetLedState(newOnMask, newFlashMask, mapping.BitMask);

                if (previousState != currentState)
                {
                    LEDStateChanged?.Invoke(this, new CowboyRemoteLEDEventArgs(mapping.Button, currentState, previousState));
                }
            }
        }
    }
}
