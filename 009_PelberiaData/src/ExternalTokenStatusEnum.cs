namespace Pelberia.Data;

public enum ExternalTokenStatusEnum
{
    /// <summary>
    /// Default (0) value, distinct from both Exists and NotExists.
    /// </summary>
    None,

    /// <summary>
    /// Postoji
    /// </summary>
    Exists,

    /// <summary>
    /// Ne postoji
    /// </summary>
    NotExists,

    Unknown = None,
    WaitingForTokenCheckResult = None,
    Valid = Exists,
    Empty = NotExists,
    Invalid = NotExists
}
