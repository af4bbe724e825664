namespace Pelberia.Data;

/// <summary>
/// The practice session of an edit was written or deleted.
/// </summary>
public record PracticeSessionChangeRef(string EditId, bool IsDeleted);
