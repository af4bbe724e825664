/*
 * Lists how a game's video is obtained, with None at zero.
 */
namespace LanvaLix.Sport
{
	public enum VideoSource
	{
		None,
		Upload,
		TV,
		StreamSynergyCapture,
		StreamUploadRequired
	}
}
