/*
 * One throw within a touch: speed, error flag, throw types, accuracy, attributes, target base and
 * pickoff throw type, plus legacy values typed from LanvaLix.Baseball.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Thrown
    {
        public double ThrowSpeedMph { get; set; }
        public bool ThrowError { get; set; }
        /// <summary>
        /// The false argument makes any use a compiler warning rather than an error; ThrowTypes
        /// holds the list form.
        /// </summary>
        [Obsolete("To be deleted due to addition of ThrowTypes", false)]
        public ThrowType ThrowType { get; set; }
        public List<ThrowType>? ThrowTypes { get; set; }
        /// <summary>
        /// Unqualified ThrowAccuracy and ThrowAttributes resolve to the Source classes of this
        /// namespace; the Legacy properties name the LanvaLix.Baseball types explicitly.
        /// </summary>
        public ThrowAccuracy ThrowAccuracy { get; set; }
        public ThrowAttributes ThrowAttributes { get; set; }
        public RunnerLocation ThrowToBase { get; set; }    
        public List<LanvaLix.Baseball.ThrowAccuracy>? LegacyThrowAccuracies { get; set; }
        public PickOffAttemptThrowType PickOffAttemptThrowType { get; set; }
        public LanvaLix.Baseball.ThrowAttributes LegacyThrowAttributes { get; set; }
    }
}
