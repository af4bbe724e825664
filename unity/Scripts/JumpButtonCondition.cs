using System;
using BelvoTo.InternalBackend;

/// <summary>
/// Whether a portal may move the session to its destination: only an author in the session may move everybody,
/// and only once the portal knows its space.
/// </summary>
[Serializable]
public class JumpButtonCondition
{
    private BackendFileInfo _portalFile;
    private bool _authorInSession;

    public void SetState(BackendFileInfo portalFile, bool authorInSession)
    {
        _portalFile = portalFile;
        _authorInSession = authorInSession;
    }

    public bool IsJumpingAllowed(BackendFileInfo destination)
    {
        return _authorInSession && _portalFile != null && destination != null;
    }

    public string GetJumpNotAllowed(BackendFileInfo destination)
    {
        if (!_authorInSession)
        {
            return "Only the session's author can move everybody to another space.";
        }
        return "This portal's space is not set up yet.";
    }
}
