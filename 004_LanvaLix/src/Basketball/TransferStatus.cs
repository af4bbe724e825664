/*
 * Tracks transfer state: not specified (zero), intends to transfer, or committed.
 */
namespace LanvaLix.Basketball;

public enum TransferStatus
{
    NotSpecified,
    IntendsToTransfer,
    Committed
}
