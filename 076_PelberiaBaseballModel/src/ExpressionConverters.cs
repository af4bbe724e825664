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
        /// The service numbers a throw type by the bit of its flag (Set is 0, OnTheRun 1, ...).
        /// Unknown or a combined flag value throws ArgumentException.
        /// </summary>
        public static int ToApiInt(this ThrowType source) => ToFlagBit((int)source, source);

        /// <summary>
        /// The service numbers a throw accuracy by the bit of its flag (NoThrow is 0, OnTarget 1,
        /// ...). Unknown or a combined flag value throws ArgumentException.
        /// </summary>
        public static int ToApiInt(this ThrowAccuracy source) => ToFlagBit((int)source, source);

        /// <summary>
        /// The service numbers a fielding direction by the bit of its flag (ComingIn is 0,
        /// GoingBack 1, ...). Unknown or a combined flag value throws ArgumentException.
        /// </summary>
        public static int ToApiInt(this FieldingDirections source) => ToFlagBit((int)source, source);

        /// <summary>
        /// The service numbers an extra effort by the bit of its flag (Diving is 0, Sliding 1, ...).
        /// None or a combined flag value throws ArgumentException.
        /// </summary>
        public static int ToApiInt(this FieldingExtraEfforts source) => ToFlagBit((int)source, source);

        private static int ToFlagBit<T>(int value, T source) where T : struct, Enum
            => value > 0 && System.Numerics.BitOperations.IsPow2(value)
                ? System.Numerics.BitOperations.Log2((uint)value)
                : throw new ArgumentException($"Value {source} cannot be mapped to any of supported {typeof(T).Name} enum values.");
    }
}
