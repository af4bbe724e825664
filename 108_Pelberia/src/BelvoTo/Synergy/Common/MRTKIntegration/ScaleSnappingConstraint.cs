/*
 * Snaps a scale change to a uniform 0.5, 1, 1.5 or 2 when the x scale lands inside a narrow window
 * around one of those values. Only x is tested, but the result is applied to all three axes.
 * Example: x = 1.03 falls in 0.96–1.04 and becomes (1, 1, 1), while x = 1.1 matches no window and
 * is left as it is. The windows do not overlap, so at most one of them applies.
 */
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class ScaleSnappingConstraint : TransformConstraint
    {
        struct ScaleSnapInterval
        {
            public float LowerValue;
            public float HigherValue;
            public float SnapValue;
        }

        /// <summary>
        /// Both bounds are inclusive; the windows are ±0.04 around 0.5 and 1, and ±0.05 around 1.5
        /// and 2.
        /// </summary>
        private readonly List<ScaleSnapInterval>
            _snapIntervals = new List<ScaleSnapInterval>() 
            {
                new()
                {
                    LowerValue = .46f,
                    HigherValue = .54f,
                    SnapValue = .5f
                },
                new()
                {
                    LowerValue = .96f,
                    HigherValue = 1.04f,
                    SnapValue = 1
                },
                new()
                {
                    LowerValue = 1.45f,
                    HigherValue = 1.55f,
                    SnapValue = 1.5f
                },
                new()
                {
                    LowerValue = 1.95f,
                    HigherValue = 2.05f,
                    SnapValue = 2
                },
            };

        public override TransformFlags ConstraintType => TransformFlags.Scale;

        public override void ApplyConstraint(ref MixedRealityTransform mixedRealityTransform)
        {
            foreach (var currentSnapInterval in _snapIntervals)
            {
                if (mixedRealityTransform.Scale.x >= currentSnapInterval.LowerValue &&
                    mixedRealityTransform.Scale.x <= currentSnapInterval.HigherValue)
                {
                    mixedRealityTransform.Scale = currentSnapInterval.SnapValue * Vector3.one;
                }
            }
        }
    }
}
