/*
 * Player roles for suggestions, from None at zero to All at six.
 */
namespace Pelberia.Api.Commands.Baseball
{
	public enum SuggestPlayerType
	{
		None = 0,
		Pitcher = 1,
		Hitter = 2,
		Catcher = 3,
		Fielder = 4,
		BaseRunner = 5,
		All = 6
	}
}
