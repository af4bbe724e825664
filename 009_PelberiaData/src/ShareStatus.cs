namespace Pelberia.Data;

/// <summary>
/// Sharing state; None is zero, the default, followed by read-write and read-only variants.
/// </summary>
public enum ShareStatus
{
    None,
    SharingReadWrite,
    SharingReadOnly,
    SharedReadWrite,
    SharedReadOnly,
}
