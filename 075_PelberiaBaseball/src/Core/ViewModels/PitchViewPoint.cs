/*
 * Viewpoints for showing a pitch; Pitcher is the enum's default value, 0.
 */
namespace Pelberia.Baseball.Core.ViewModels;

public enum PitchViewPoint
{
	Pitcher,
	Batter,

	Away,
}
