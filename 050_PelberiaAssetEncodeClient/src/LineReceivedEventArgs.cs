/*
 * Carries one line of output text forwarded from a process trace.
 */
using System;

namespace Pelberia.Asset.EncodeClient
{
    public class LineReceivedEventArgs : EventArgs
    {
        public string Line { get; }

        public LineReceivedEventArgs(string line)
        {
            Line = line;
        }
    }
}
