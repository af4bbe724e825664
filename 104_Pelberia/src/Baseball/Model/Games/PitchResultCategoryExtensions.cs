/*
 * Maps a PitchResult to a category by testing predicates in a fixed order, and the first match
 * wins. For example, a result matching both IsFoulBunt and IsFoul gets FoulBunt. HBPEndBatter maps
 * to StrikeLooking, and anything unmatched maps to None.
 */
using Avalonia;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Model.Games
{
	public static class PitchResultCategoryExtensions
	{
		public static PitchResultCategory GetCategory(this PitchResult result)
		{
			if (result.IsBall())
			{
				return PitchResultCategory.Ball;
			}
			else if (result.IsStrikeTaken())
			{
				return PitchResultCategory.StrikeLooking;
			}
			else if (result.IsFoulBunt())
			{
				return PitchResultCategory.FoulBunt;
			}
			else if (result.IsStrikeSwing())
			{
				return PitchResultCategory.StrikeSwinging;
			}
			else if (result.IsFoul())
			{
				return PitchResultCategory.Foul;
			}
			else if (result.IsHit())
			{
				return PitchResultCategory.Hit;
			}
			switch (result)
			{
				case PitchResult.HitByPitch:
					return PitchResultCategory.HitByPitch;
				case PitchResult.HBPEndBatter:
					return PitchResultCategory.StrikeLooking;
			}
			return PitchResultCategory.None;
		}
	}
}
