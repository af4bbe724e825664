/*
 * Holds the device identifiers, the bit layouts and the pure helpers that convert between report
 * bytes, the on/flash masks and per-button LED states. The managed class and the USB connection
 * call these helpers. None of them keep state, and the only shared data is the read-only maps.
 */
using System;
using Pelberia.Client.CowboyRemote.Interfaces;

namespace Pelberia.Client.CowboyRemote.Managed
{
    internal static class CowboyRemoteProtocol
    {
        /// <summary>
        /// Matched in CowboyRemoteUsbConnection.EnsureConnected; the first listed device with one
        /// of these product IDs is used.
        /// </summary>
        internal const int VendorId = 0x7EBB;
        internal static readonly int[] ProductIds = { 0x1001, 0x1002 };

        /// <summary>
        /// Bits of byte 1 in the feature report. Feature14Buttons is read to detect extended
        /// reports, FeatureLedOn is set before each LED write, and FeatureSendingNak is kept as the
        /// device reported it.
        /// </summary>
        internal const byte FeatureLedOn = 0x01;
        internal const byte Feature14Buttons = 0x10;
        internal const byte FeatureSendingNak = 0x20;

        /// <summary>
        /// Bit positions in the 16-bit button mask. The low eight come from report[1], the rest
        /// from report[2].
        /// </summary>
        internal static readonly (CowboyRemoteButton Button, ushort BitMask)[] ButtonMap = new[]
        {
            (CowboyRemoteButton.Up, (ushort)0x0001),
            (CowboyRemoteButton.Down, (ushort)0x0002),
            (CowboyRemoteButton.Left, (ushort)0x0004),
            (CowboyRemoteButton.Right, (ushort)0x0008),
            (CowboyRemoteButton.Select, (ushort)0x0010),
            (CowboyRemoteButton.Eject, (ushort)0x0020),
            (CowboyRemoteButton.Stop, (ushort)0x0040),
            (CowboyRemoteButton.Play, (ushort)0x0080),
            (CowboyRemoteButton.Skip, (ushort)0x0100),
            (CowboyRemoteButton.Back, (ushort)0x0200),
            (CowboyRemoteButton.Sleep, (ushort)0x0400),
            (CowboyRemoteButton.Power, (ushort)0x1000),
            (CowboyRemoteButton.NumberPound, (ushort)0x2000),
            (CowboyRemoteButton.NumberPress, (ushort)0x4000),
        };

        /// <summary>
        /// LED bit positions differ from button bit positions. The same 14 buttons appear here,
        /// each with its own bit.
        /// </summary>
        internal static readonly (CowboyRemoteButton Button, ushort BitMask)[] LedMap = new[]
        {
            (CowboyRemoteButton.Up, (ushort)0x0080),
            (CowboyRemoteButton.Down, (ushort)0x0040),
            (CowboyRemoteButton.Left, (ushort)0x0020),
            (CowboyRemoteButton.Right, (ushort)0x0010),
            (CowboyRemoteButton.Select, (ushort)0x8000),
            (CowboyRemoteButton.Eject, (ushort)0x4000),
            (CowboyRemoteButton.Stop, (ushort)0x2000),
            (CowboyRemoteButton.Play, (ushort)0x1000),
            (CowboyRemoteButton.Skip, (ushort)0x0001),
            (CowboyRemoteButton.Back, (ushort)0x0002),
            (CowboyRemoteButton.Sleep, (ushort)0x0008),
            (CowboyRemoteButton.Power, (ushort)0x0400),
            (CowboyRemoteButton.NumberPound, (ushort)0x0004),
            (CowboyRemoteButton.NumberPress, (ushort)0x0200),
        };

        /// <summary>
        /// The flash bit counts only when the on bit is also set. For example, on 0x0080 and flash
        /// 0x0080 with bit 0x0080 give Flashing, while on 0 and flash 0x0080 give Off.
        /// </summary>
        internal static CowboyRemoteLEDState GetLedState(ushort onMask, ushort flashMask, ushort ledBit)
        {
            if ((onMask & ledBit) == 0)
                return CowboyRemoteLEDState.Off;
            if ((flashMask & ledBit) == 0)
                return CowboyRemoteLEDState.On;
            return CowboyRemoteLEDState.Flashing;
        }

        internal static void ApplyLedState(CowboyRemoteLEDState state, ushort ledBit, ref ushort onMask, ref ushort flashMask)
        {
            switch (state)
            {
                case CowboyRemoteLEDState.On:
                    onMask |= ledBit;
                    flashMask = (ushort)(flashMask & ~ledBit);
                    break;

                // Off clears both bits, so a later On does not come back as Flashing.
                case CowboyRemoteLEDState.Off:
                    onMask = (ushort)(onMask & ~ledBit);
                    flashMask = (ushort)(flashMask & ~ledBit);
                    break;

                case CowboyRemoteLEDState.Flashing:
                    onMask |= ledBit;
                    flashMask |= ledBit;
                    break;

                default:
                    // Values outside the three states throw and leave both masks unchanged.
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }

        /// <summary>
        /// A linear search over LedMap. It returns false, with bit 0, for buttons that have no LED.
        /// </summary>
        internal static bool TryGetLedBit(CowboyRemoteButton button, out ushort ledBit)
        {
            foreach (var mapping in LedMap)
            {
                if (mapping.Button == button)
                {
                    ledBit = mapping.BitMask;
                    return true;
                }
            }

            ledBit = 0;
            return false;
        }

        /// <summary>
        /// Byte 0 is skipped and multi-byte fields are little-endian. The caller guarantees
        /// bytesRead is at least 2. For example, an extended report 00 01 10 gives buttons 0x1001,
        /// which is Up and Power. LED masks are taken only from extended reports of at least 5 or 7
        /// bytes; otherwise the previous masks are returned, so no LED events follow.
        /// </summary>
        internal static void ParseInputReport(
            byte[] report,
            int bytesRead,
            bool hasExtendedButtons,
            ushort previousLedOnMask,
            ushort previousLedFlashMask,
            out ushort buttonsMask,
            out ushort ledOnMask,
            out ushort ledFlashMask)
        {
            buttonsMask = (hasExtendedButtons && bytesRead >= 3)
                ? (ushort)(report[1] | (report[2] << 8))
                : report[1];

            ledOnMask = (hasExtendedButtons && bytesRead >= 5)
                ? (ushort)(report[3] | (report[4] << 8))
                : previousLedOnMask;

            ledFlashMask = (hasExtendedButtons && bytesRead >= 7)
                ? (ushort)(report[5] | (report[6] << 8))
                : previousLedFlashMask;
        }
    }
}
