/*
 * Records one fielder's part in a play: how they fielded, threw, received and tagged, their errors
 * and extra efforts, the base thrown to and any cut-off, plus measured speeds and distance.
 * Instances are made only inside the assembly, either empty for a shift or as a copy of another
 * action attached to a different shift. All the play details stay publicly settable so callers can
 * fill them in step by step.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    public sealed class FielderAction : IFielderAction
    {
        internal FielderAction(IGamePlayerShift player)
        {
            this.FielderShift = player;
        }

        /// <summary>
        /// Copies every play detail from source onto the new shift. MaxSpeed, ThrowSpeed and
        /// TotalDistanceCoveredFeet are not copied and keep their default of zero.
        /// </summary>
        internal FielderAction(IGamePlayerShift player, IFielderAction source) : this(player)
        {
            FielderErrors = source.FielderErrors;
            FielderMovements = source.FielderMovements;
            FielderExtraEfforts = source.FielderExtraEfforts;
            FieldingType = source.FieldingType;
            ThrowTypes = source.ThrowTypes;
            PickOffAttemptThrowType = source.PickOffAttemptThrowType;
            ThrowAccuracies = source.ThrowAccuracies;
            ThrowToBase = source.ThrowToBase;
            ReceiveTypes = source.ReceiveTypes;
            TaggedType = source.TaggedType;
            CutOff = source.CutOff;
            TouchAttributes = source.TouchAttributes;
            NearestLocation = source.NearestLocation;
        }

        /// <summary>
        /// The setter is internal, so only this assembly can move the action to another shift.
        /// </summary>
        public IGamePlayerShift FielderShift { get; internal set; }
        /// <summary>
        /// Explicit interface implementation: callers using IFielderAction see the shift as an
        /// IGamePlayerShiftInfo, while the class itself exposes the full IGamePlayerShift.
        /// </summary>
        IGamePlayerShiftInfo IFielderAction.FielderShift => FielderShift;

        public FieldingErrors FielderErrors { get; set; }

        public FieldingDirections FielderMovements { get; set; }

        public FieldingExtraEfforts FielderExtraEfforts { get; set; }

        public FieldingType FieldingType { get; set; }

        public ThrowType ThrowTypes { get; set; }

        public ThrowAccuracy ThrowAccuracies { get; set; }

        /// <summary>
        /// A plain int with no range check in this class.
        /// </summary>
        public int ThrowToBase { get; set; }

        public TaggedType TaggedType { get; set; }

        public bool CutOff { get; set; }

        public PickOffAttemptThrowType PickOffAttemptThrowType { get; set; }

        public ReceiveType ReceiveTypes { get; set; }

        public TouchAttributes TouchAttributes { get; set; }

        public FieldPosition NearestLocation { get; set; }

        public Double MaxSpeed { get; set; }

        public Double ThrowSpeed { get; set; }

        public Double TotalDistanceCoveredFeet { get; set; }
    }
}
