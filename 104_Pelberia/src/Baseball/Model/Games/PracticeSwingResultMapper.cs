namespace Pelberia.Baseball.Model.Games
{
	/// <summary>
	/// Sorts practice swing results the way the practice spray charts and counts read them: a hit is
	/// a swing that sent the ball somewhere (in play or foul), so it can have a fall position.
	/// </summary>
	public static class PracticeSwingResultMapper
	{
		public static bool IsHit(this PracticeSwingResult value) =>
			value is PracticeSwingResult.InPlay or PracticeSwingResult.Foul;
	}
}
