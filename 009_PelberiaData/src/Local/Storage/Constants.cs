namespace Pelberia.Data.Local.Storage;

/// <summary>
/// Constants that do not fit well with their respective repositories (in terms of being easy to find).
/// </summary>
public static class Constants
{
    /// <summary>
    /// Key used to store the user in the synced database. Changing this key in a new version of Synergy is not backwards compatible.
    /// </summary>
    public static string UserKey = "UserKeyVer2" ;
    
    /// <summary>
    /// Key used to store the user session in the synced database. Changing this key in a new version of Synergy is not backwards compatible.
    /// </summary>
    public static string SessionKey = "SessionKey";
}
