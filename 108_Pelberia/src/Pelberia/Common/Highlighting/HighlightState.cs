/*
 * Mutable record grouping one highlight's setting, time value, target transform and ready flag.
 */
using UnityEngine;

namespace Pelberia.Common.Highlighting
{
    public class HighlightState
    {
        public HighlightSetting HighlightSetting;
        public float Time;
        public Transform TargetLocation;
        public bool ReadyToComplete;
    }
}
