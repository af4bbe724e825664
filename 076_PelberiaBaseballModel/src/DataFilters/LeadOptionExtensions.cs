/*
 * Maps each LeadOption to a display rank so options sort pitcher-ahead, hitter-ahead, hitter's
 * count, then even.
 */
using Humanizer;


using Pelberia.Baseball.Resources;

namespace Pelberia.Baseball.Model.DataFilters;

public static class LeadOptionExtensions
{
	public static int GetVisibleOrder(this LeadOption opt)
	{
		switch (opt)
		{
			case LeadOption.PitcherAhead:
				return 1;
			case LeadOption.HitterAhead:
				return 2;
			case LeadOption.HittersCount:
				return 3;
			case LeadOption.Even:
				return 4;
			// Any other value gets 100, placing it after the four ranked options.
			default:
				return 100;
		}
	}
}
