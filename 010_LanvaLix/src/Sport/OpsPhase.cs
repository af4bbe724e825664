/*
 * Lists a game's operations stages, numbered from NotStarted at zero.
 */
namespace LanvaLix.Sport
{
	public enum OpsPhase
	{
		NotStarted,
		Encoding,
		VideoAssetQA,
		Logging,
		LoggingQA
	}
}
