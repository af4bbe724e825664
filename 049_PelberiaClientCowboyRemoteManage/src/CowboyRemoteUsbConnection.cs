/*
 * Owns the single HID device and stream and gives the managed class simple try-style calls:
 * connect, read a report, write LED masks and invalidate. _sync guards the device, stream and
 * capability flag. Reads and writes work on a copy taken under the lock, so a blocking read does
 * not stall Invalidate. IO and disposal errors become false returns, which the caller treats as a
 * lost connection.
 */
using System;
using System.IO;
using System.Linq;
using HidSharp;

namespace Pelberia.Client.CowboyRemote.Managed
{
    internal sealed class CowboyRemoteUsbConnection : IDisposable
    {
        private readonly object _sync = new object();
        private HidDevice _device;
        private HidStream _stream;
        private bool _hasExtendedButtons;

        public bool HasExtendedButtons
        {
            get
            {
                lock (_sync)
                {
                    return _hasExtendedButtons;
                }
            }
        }

        /// <summary>
        /// Returns true without rescanning while a stream is open. Otherwise it opens the first
        /// matching device found.
        /// </summary>
        public bool EnsureConnected()
        {
            lock (_sync)
            {
                if (_stream != null)
                {
                    return true;
                }

                var device = DeviceList.Local.GetHidDevices().FirstOrDefault(d =>
                    d.VendorID == CowboyRemoteProtocol.VendorId &&
                    CowboyRemoteProtocol.ProductIds.Contains(d.ProductID));

                if (device == null)
                {
                    return false;
                }

                if (!device.TryOpen(out HidStream stream))
                {
                    return false;
                }

                // A read blocks for at most 250 ms, after which the caller can check for
                // cancellation.
                stream.ReadTimeout = 250;
                _device = device;
                _stream = stream;
                _hasExtendedButtons = DetectExtendedButtons(device, stream);
                return true;
            }
        }

        private static bool DetectExtendedButtons(HidDevice device, HidStream stream)
        {
            // Used only when the feature read fails: product 0x1001 is assumed to lack extended
            // buttons, and every other product is assumed to have them.
            bool defaultValue = device.ProductID != 0x1001;
            var featureBuffer = new byte[] { 0x00, 0x00 };

            try
            {
                stream.GetFeature(featureBuffer);
                byte data = featureBuffer[1];
                return (data & CowboyRemoteProtocol.Feature14Buttons) != 0;
            }
            catch (IOException)
            {
                return defaultValue;
            }
            catch (ObjectDisposedException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Never returns less than minimumLength.
        /// </summary>
        public int GetInputReportLengthOrDefault(int minimumLength)
        {
            lock (_sync)
            {
                if (_device == null)
                    return minimumLength;

                return Math.Max(minimumLength, _device.GetMaxInputReportLength());
            }
        }

        public bool TryReadReport(byte[] report, out int bytesRead)
        {
            HidStream stream;
            lock (_sync)
            {
                // The stream may be disposed by Invalidate after this copy is taken; the resulting
                // ObjectDisposedException is reported as a failure.
                stream = _stream;
            }

            if (stream == null)
            {
                bytesRead = 0;
                return false;
            }

            try
            {
                bytesRead = stream.Read(report, 0, report.Length);
                return true;
            }
            catch (TimeoutException)
            {
                // A timeout is not a failure: it returns true with zero bytes.
                bytesRead = 0;
                return true;
            }
            catch (IOException)
            {
                bytesRead = 0;
                return false;
            }
            catch (ObjectDisposedException)
            {
                bytesRead = 0;
                return false;
            }
        }

        public bool TrySetLeds(ushort ledOnMask, ushort ledFlashMask)
        {
            HidDevice device;
            HidStream stream;
            lock (_sync)
            {
                device = _device;
                stream = _stream;
            }

            if (device == null || stream == null)
                return false;

            try
            {
                var featureBuffer = new byte[2];

                try
                {
                    stream.GetFeature(featureBuffer);
                    // Keeps only the device's NAK bit and adds the LED-on bit, clearing the rest.
                    // For example, 0x31 becomes 0x20 | 0x01 = 0x21.
                    featureBuffer[1] = (byte)((featureBuffer[1] & CowboyRemoteProtocol.FeatureSendingNak) | CowboyRemoteProtocol.FeatureLedOn);
                }
                catch (IOException)
                {
                    featureBuffer[1] = CowboyRemoteProtocol.FeatureLedOn;
                }

                // An IOException here or from Write reaches the outer catch and returns false.
                stream.SetFeature(featureBuffer);

                // Byte 0 is report ID 0, followed by the on mask and then the flash mask, each low
                // byte first. The buffer is never shorter than 5 bytes.
                byte[] outputBuffer = new byte[Math.Max(5, device.GetMaxOutputReportLength())];
                outputBuffer[0] = 0x00;
                outputBuffer[1] = (byte)(ledOnMask & 0xFF);
                outputBuffer[2] = (byte)((ledOnMask >> 8) & 0xFF);
                outputBuffer[3] = (byte)(ledFlashMask & 0xFF);
                outputBuffer[4] = (byte)((ledFlashMask >> 8) & 0xFF);

                stream.Write(outputBuffer);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
        }

        /// <summary>
        /// After this, EnsureConnected scans for a device again.
        /// </summary>
        public void Invalidate()
        {
            lock (_sync)
            {
                _stream?.Dispose();
                _stream = null;
                _device = null;
                _hasExtendedButtons = false;
            }
        }

        public void Dispose()
        {
            Invalidate();
        }
    }
}
