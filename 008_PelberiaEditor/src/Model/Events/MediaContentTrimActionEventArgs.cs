/*
 * Carries a trim request for a TrimmingBase, tagged as Set or Toggle, with a settable RequestPause
 * flag that stays false unless a publisher or handler sets it.
 */
using Pelberia.Editor.Model.Playback;
using System;

namespace Pelberia.Editor.Model.Events
{
    public class MediaContentTrimActionEventArgs : MediaContentTrimEventArgs
    {
        public enum ActionType
        {
            Set,
            Toggle
        }

        public ActionType Action { get; private set; }
        public bool RequestPause { get; set; }

        public MediaContentTrimActionEventArgs(ActionType action, TrimmingBase trimming) : base(trimming)
        {
            Action = action;
        }
    }
}
