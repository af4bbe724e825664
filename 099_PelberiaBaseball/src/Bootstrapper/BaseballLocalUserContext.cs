using BaseballUserContext = Pelberia.Baseball.Data.Offline.IUserContext;

namespace Pelberia.Baseball.Bootstrapper;

/// <summary>
/// Shows the baseball user context to 009's LocalDatabaseFactory, which takes the editor-shaped
/// Pelberia.Data.IUserContext and reads only IsAuthenticated and Changed from it (the offline folder
/// comes from the baseball profile through the factory's directory function). The baseball profile
/// has another shape, so Current is null.
/// </summary>
internal sealed class BaseballLocalUserContext(BaseballUserContext userContext) : Pelberia.Data.IUserContext
{
    public bool IsAuthenticated => userContext.IsAuthenticated;

    public Pelberia.Data.IUserProfile? Current => null;

    public event Action? Changed
    {
        add => userContext.Changed += value;
        remove => userContext.Changed -= value;
    }

    public event Action Loaded
    {
        add => userContext.Loaded += value;
        remove => userContext.Loaded -= value;
    }
}
