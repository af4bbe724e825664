/*
 * Game statuses returned by ToSacsGameStatus; there is no Unknown member.
 */
namespace Pelberia.Data
{
    public enum SacsGameStatus
    {
        Created,

        EncodingScheduled,

        EncodingProcessing,

        Completed,

        Failed
    }
}
