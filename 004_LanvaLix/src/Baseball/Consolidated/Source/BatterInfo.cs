/*
 * Groups batter attributes for one event: batting side, body, feet, hands, step, swing type and
 * bunt type, plus stride in two forms.
 */
using System;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class BatterInfo
    {
        public LeftRight BattingSide { get; set; }

        public BatterBody Body { get; set; }

        public BatterFeet Feet { get; set; }

        public HandPosition Hands { get; set; }

        public BatterLegKick Step { get; set; }

        public SwingType SwingType { get; set; }

        /// <summary>
        /// Stride is a bool, while LegacyStride holds a Stride value; the two are separate and not
        /// kept in step.
        /// </summary>
        public bool Stride { get; set; }

        public Stride LegacyStride { get; set; }

        public BuntType BuntType { get; set; }

        /// <summary>
        /// Nothing here copies this flag into SwingType, so the two can disagree when both are set.
        /// </summary>
        [Obsolete("Set SwingType.CheckSwing instead.")]
        public bool CheckSwing { get; set; }
    }
}
