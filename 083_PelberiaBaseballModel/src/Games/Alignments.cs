/*
 * Defines the default infield and outfield alignment and depth, maps the None value of each enum
 * to its default, and fills an alignments event either by carrying over a previous pitch's
 * settings or by resetting to the defaults.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
	public static class Alignments
	{
		public const InfieldAlignment DefaultInfieldAlignment = InfieldAlignment.StraightUp;
		public const InfieldDepth DefaultInfieldDepth = InfieldDepth.Normal;
		public const OutfieldAlignment DefaultOutfieldAlignment = OutfieldAlignment.StraightUp;
		public const OutfieldDepth DefaultOutfieldDepth = OutfieldDepth.Normal;

		/// <summary>
		/// Shared helper for the four public overloads: Equals compares the boxed enum values, so
		/// for example InfieldDepth.None becomes Normal while any other depth is returned
		/// unchanged.
		/// </summary>
		private static TAlignment GetValueOrDefault<TAlignment>(this TAlignment value, TAlignment none, TAlignment defaultValue)
			where TAlignment : struct
		{
			return value.Equals(none) ? defaultValue : value;
		}

		public static InfieldAlignment GetValueOrDefault(this InfieldAlignment value)
		{
			return value.GetValueOrDefault(InfieldAlignment.None, InfieldAlignment.StraightUp);
		}

		public static InfieldDepth GetValueOrDefault(this InfieldDepth value)
		{
			return value.GetValueOrDefault(InfieldDepth.None, InfieldDepth.Normal);
		}

		public static OutfieldAlignment GetValueOrDefault(this OutfieldAlignment value)
		{
			return value.GetValueOrDefault(OutfieldAlignment.None, OutfieldAlignment.StraightUp);
		}

		public static OutfieldDepth GetValueOrDefault(this OutfieldDepth value)
		{
			return value.GetValueOrDefault(OutfieldDepth.None, OutfieldDepth.Normal);
		}

		internal static void UpdateAlignments(this IAlignmentsEvent @this, IPitchEvent prevPitchEventOfSameKind = null)
		{
			// Values from the previous pitch are copied as they are, without passing through
			// GetValueOrDefault, so a None there stays None.
			if (prevPitchEventOfSameKind != null)
			{
				@this.SetInfieldAlignment(prevPitchEventOfSameKind.InfieldAlignment);
				@this.SetOutfieldAlignment(prevPitchEventOfSameKind.OutfieldAlignment);
				@this.SetInfieldDepth(prevPitchEventOfSameKind.InfieldDepth);
				@this.SetOutfieldDepth(prevPitchEventOfSameKind.OutfieldDepth);
			}
			else
			{
				// With no previous pitch the same values as the Default constants above are
				// written.
				@this.SetInfieldAlignment(InfieldAlignment.StraightUp);
				@this.SetOutfieldAlignment(OutfieldAlignment.StraightUp);
				@this.SetInfieldDepth(InfieldDepth.Normal);
				@this.SetOutfieldDepth(OutfieldDepth.Normal);
			}
		}
	}
}
