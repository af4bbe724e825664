using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataFilters.Expressions;
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model
{
    using System;
    using DataFilters;
    using DataFilters.Expressions;
    using Games;

    /// <summary>
    /// Registers filter converters and maps fielding enums onto the integer codes the service
    /// expects.
    /// </summary>
    public static class ExpressionConverters
    {
        /// <summary>
        /// Each fielding filter type gets its own converter; a filter type left unregistered here
        /// has no converter from this factory.
        /// </summary>
        public static void RegisterDataExpressionConverters(this DataFilterStringExpressionConverterFactory factory)
        {
            factory.Register<FielderThrowAccuracyFilter, FielderThrowAccuracyExpressionConverter>();
            factory.Register<FielderThrowTypeFilter, FielderThrowTypeExpressionConverter>();
            factory.Register<FielderFieldingDirectionFilter, FielderFieldingDirectionExpressionConverter>();
            factory.Register<FielderFieldingExtraEffortFilter, FielderFieldingExtraEffortExpressionConverter>();
        }

        /// <summary>
        /// The codes are fixed by the service and do not follow enum declaration order, so
        /// reordering ThrowType must not change them. Unlisted values throw ArgumentException.
        /// </summary>
        public static int ToApiInt(this ThrowType source)
            => source switch
            {
                ThrowType.ThirdBaseman => 0,
                ThrowType.Catcher => 1,
                ThrowType.Pitcher => 2,
                ThrowType.FirstBaseman => 3,
                ThrowType.SecondBaseman => 4,
                ThrowType.ShortStop => 5,
                ThrowType.LeftField => 6,
                ThrowType.CenterField => 7,
                ThrowType.RightField => 8,
                ThrowType.ReceivedThrow => 9,
                ThrowType.RunnerHit => 10,
                ThrowType.CenterFielder => 11,
                ThrowType.RightFielder => 12,
                ThrowType.LeftFielder => 13,
                ThrowType.Batter => 14,
                ThrowType.CoachThrow => 15,
                ThrowType.OutOfBoundThrow => 16,
                _ => throw new ArgumentException($"Value {source} cannot be mapped to any of supported {nameof(ThrowType)} enum values."),
            };

        /// <summary>
        /// Codes start at 2 rather than 0; Perfect maps to 2 and BigError to 7. Any other value
        /// throws.
        /// </summary>
        public static int ToApiInt(this ThrowAccuracy source)
            => source switch
            {
                ThrowAccuracy.Perfect => 2,
                ThrowAccuracy.AverageError => 3,
                ThrowAccuracy.SmallError => 4,
                ThrowAccuracy.SoloError => 5,
                ThrowAccuracy.ModerateError => 6,
                ThrowAccuracy.BigError => 7,
                _ => throw new ArgumentException($"Value {source} cannot be mapped to any of supported {nameof(ThrowAccuracy)} enum values."),
            };

        /// <summary>
        /// Left movements take 0 to 2 and right movements 3 to 5. A value outside these six,
        /// including a combined flag value, throws.
        /// </summary>
        public static int ToApiInt(this FieldingDirections source)
            => source switch
            {
                FieldingDirections.LeftShoulderDive => 0,
                FieldingDirections.LeftRunningForward => 1,
                FieldingDirections.LeftRunningBackward => 2,
                FieldingDirections.RightShoulderDive => 3,
                FieldingDirections.RightRunningForward => 4,
                FieldingDirections.RightRunningBackward => 5,
                _ => throw new ArgumentException($"Value {source} cannot be mapped to any of supported FieldingDirection enum values."),
            };

        /// <summary>
        /// Codes run 0 to 4 in the order listed; any other value throws ArgumentException.
        /// </summary>
        public static int ToApiInt(this FieldingExtraEfforts source)
            => source switch
            {
                FieldingExtraEfforts.RunningForward => 0,
                FieldingExtraEfforts.RunningOnSpot => 1,
                FieldingExtraEfforts.RunningBackward => 2,
                FieldingExtraEfforts.Tip => 3,
                FieldingExtraEfforts.RunningLayOut => 4,
                _ => throw new ArgumentException($"Value {source} cannot be mapped to any of supported FieldingExtraEffort enum values."),
            };
    }
}
