/*
 * Names the stages of an encode job; Unknown is zero.
 */
namespace LanvaLix.Encode
{
    public enum EncodeJobStage
    {
        Unknown,
        LoadFileInfo,
        Download,
        Notification,
        Encode
    }
}
