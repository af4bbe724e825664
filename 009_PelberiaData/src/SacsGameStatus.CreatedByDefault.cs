/*
 * Processing stages; Created is zero, so it is the default value.
 */
namespace Pelberia.Data;

public enum SacsGameStatus
{
    Created,
    EncodingScheduled,
    EncodingProcessing,
    Completed,
    Failed
}
