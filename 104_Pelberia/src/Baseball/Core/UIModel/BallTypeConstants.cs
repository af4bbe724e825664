/*
 * Exposes BallType.Fastball as a static property, assigned once in the static constructor.
 */
using ReactiveUI;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;

namespace Pelberia.Baseball.Core.UIModel
{
	public static class BallTypeConstants
	{
		static BallTypeConstants()
		{
			Fastball = BallType.Fastball;
		}

		public static BallType Fastball { get; }
	}
}
