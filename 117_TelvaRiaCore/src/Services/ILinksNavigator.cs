namespace TelvaRia.Core.Services;

/// <summary>
/// Represents a service that provides means to navigate a user to a web or local resource from within the app
/// </summary>
public interface ILinksNavigator
{
    /// <summary>
    /// Opens local link (starts relative paths with the base uri)
    /// </summary>
    bool OpenLocalLink(string url);

    /// <summary>
    /// Opens a link or a local resource, passed as URI relative path
    /// </summary>
    bool OpenLink(string url);
}
