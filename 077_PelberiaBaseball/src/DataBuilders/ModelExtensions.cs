/*
 * Extension helpers that turn source-side values into this project's model types: a null-skipping
 * add, unit and pitch-modifier mappings, an enum conversion by member name, and a string list
 * folded into a flags value. Each method is self-contained and shares no state, so they can be
 * called in any order.
 */
using System.Collections.Generic;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Operations.WorkflowConfigurations;

namespace Pelberia.Baseball.DataBuilders
{
    public static class ModelExtensions
    {
        /// <summary>
        /// Lets callers pass an optional result straight in; a null item leaves the collection
        /// unchanged instead of adding a null entry.
        /// </summary>
        public static void AddIfNotNull<T>(this ICollection<T> collection, T? item) where T : class
        {
            if (item is null)
                return;

            collection.Add(item);
        }

        public static MeasureVelocity ToMeasureVelocity(this VelocityUnit velocityUnit)
        {
            // Every unit other than KPH, including any added later, becomes MPH.
            return velocityUnit == VelocityUnit.KPH
                ? MeasureVelocity.KPH
                : MeasureVelocity.MPH;
        }

        public static Pelberia.Baseball.Model.Games.PitchResultModifier ToModel(this LanvaLix.Baseball.Consolidated.Source.PitchResultModifier modifier)
        {
            // Source values with no case here fall to None, so an unmatched modifier is treated as
            // having no modifier.
            return modifier switch
            {
                LanvaLix.Baseball.Consolidated.Source.PitchResultModifier.AutomaticBall => Pelberia.Baseball.Model.Games.PitchResultModifier.AutomaticBall,
                LanvaLix.Baseball.Consolidated.Source.PitchResultModifier.AutomaticStrike => Pelberia.Baseball.Model.Games.PitchResultModifier.AutomaticStrike,
                LanvaLix.Baseball.Consolidated.Source.PitchResultModifier.FoulTip => Pelberia.Baseball.Model.Games.PitchResultModifier.FoulTip,
                LanvaLix.Baseball.Consolidated.Source.PitchResultModifier.NoPitch => Pelberia.Baseball.Model.Games.PitchResultModifier.NoPitch,
                LanvaLix.Baseball.Consolidated.Source.PitchResultModifier.IllegalPitch => Pelberia.Baseball.Model.Games.PitchResultModifier.IllegalPitch,
                _ => Pelberia.Baseball.Model.Games.PitchResultModifier.None
            };
        }

        /// <summary>
        /// A stored enum value read as the member of the same name in the model's enum (the
        /// values differ between the two); a name the model lacks gives its default.
        /// </summary>
        public static TEnum ToEnumByName<TEnum>(this System.Enum value) where TEnum : struct, System.Enum
        {
            // A value with no member name prints as its number, and TryParse accepts numeric
            // strings, so that number carries over unchanged.
            return System.Enum.TryParse(value.ToString(), out TEnum result) ? result : default;
        }

        public static DataFieldsToCopy ToModel(this IEnumerable<string> copiedDataFields)
        {
            // Starts from None so an empty or wholly unrecognised list returns None.
            DataFieldsToCopy copiedDataField = DataFieldsToCopy.None;

            foreach (var value in copiedDataFields)
            {
                // Matching ignores case; an entry that is not a valid name or number is skipped
                // rather than failing the whole list.
                if (System.Enum.TryParse<DataFieldsToCopy>(value, ignoreCase: true, out var parsedValue))
                {
                    // ORing accumulates flags, so repeated entries have no extra effect and two
                    // different names both end up set.
                    copiedDataField |= parsedValue;
                }
            }

            return copiedDataField;
        }
    }
}
