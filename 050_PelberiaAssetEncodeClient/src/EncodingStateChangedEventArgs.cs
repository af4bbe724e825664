/*
 * Carries the state before and after a change; the two always differ, because State raises its
 * change event only when the value actually changes.
 */
using System;

namespace Pelberia.Asset.EncodeClient
{
    public class EncodingStateChangedEventArgs : EventArgs
    {
        public EncodingState OldState { get; }
        public EncodingState NewState { get; }

        public EncodingStateChangedEventArgs(EncodingState oldState, EncodingState newState)
        {
            OldState = oldState;
            NewState = newState;
        }
    }
}
