/*
 * Columns for multiple-player views; None is the enum's default value, 0.
 */
namespace Pelberia.Baseball.Core.ViewModels;

public enum MultiplePlayersColumns
{
	None,
	PlayerName,
	TeamName
}
