/*
 * Payload carrying a signed position offset that is fixed at construction.
 */
using System;

namespace Pelberia.Editor.Model.Events;
public class PossitionOffsetEventArgs : EventArgs
{
    public int Delta { get; }

    public PossitionOffsetEventArgs(int delta)
    {
        Delta = delta;
    }
}
