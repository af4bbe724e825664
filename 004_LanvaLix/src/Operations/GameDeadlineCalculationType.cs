namespace LanvaLix.Operations;

/// <summary>
/// enum to defin ddeadline types
/// </summary>
public enum GameDeadlineCalculationType
{
	/// <summary>
	/// None is 0, so no deadline calculation is the default.
	/// </summary>
	None = 0,
	Cvqa = 1
}
