/*
 * Holds a pitcher's delivery tags, cast straight from the numeric codes in the stored pitcher info
 * to their enums; with no info, all four keep their defaults and PitchDelivery stays null.
 */
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.DataContracts.Sport;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.MultiGame
{
	public class PitcherAdvancedTags : IReadOnlyPitcherAdvancedTags
	{
		public PitcherAdvancedTags(PitcherInfo? pitcherInfo)
		{
			if (pitcherInfo != null)
			{
				ArmReleaseAngle = (ArmReleaseAngle)pitcherInfo.ArmAngle;
				MoundPosition = (MoundPosition)pitcherInfo.MoundPosition;
				PitcherLegKick = (PitcherLegKick)pitcherInfo.Step;
				PitchDelivery = (PitchDelivery)pitcherInfo.Delivery;
			}
		}

		/// <summary>
		/// Reading Event always throws NotSupportedException.
		/// </summary>
		public IAtBatEvent Event => throw new NotSupportedException();


		public ArmReleaseAngle ArmReleaseAngle { get; }
		public MoundPosition MoundPosition { get; }
		public PitcherLegKick PitcherLegKick { get; }
		public PitchDelivery? PitchDelivery { get; }
	}
}
