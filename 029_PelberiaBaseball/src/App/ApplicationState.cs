/*
 * Immutable record of the app's session state: the user, online or offline mode, flags for
 * transitions in progress, the main screen and the selected aggregate root. Online is derived from
 * the user and Offline. ToString builds a comma-separated summary, calling
 * Helpers.AppendIfNotEmpty with ", " before each segment.
 */
using System.Text;
using Pelberia.Baseball.Model;

namespace Pelberia.Baseball.App;

public record ApplicationState(
    User? User,
    bool Offline = false,
    bool SwitchingToOffline = false,
    bool SwitchingToCloud = false,
    bool SyncingToCloud = false,
    bool? OfflineSyncComplete = null,
    MainScreenViewType MainScreen = MainScreenViewType.None,
    IAggregateRoot? SelectedAggregateRoot = null,
    bool AccessTokenExpired = false)
{
    public static ApplicationState Empty =>
        new(null, OfflineSyncComplete: null, MainScreen: MainScreenViewType.None);

    /// <summary>
    /// Needs both a user and Offline false, so a logged-in user in offline mode gives false.
    /// </summary>
    public bool Online => User != null && !Offline;

    public override string ToString()
    {
        var sb = new StringBuilder();

        if (User != null)
            sb.Append(User);
        Helpers.AppendIfNotEmpty(sb, ", ");
        // Reads only the Offline flag, so a state with no user still prints "Online".
        sb.Append(Offline ? "Offline" : "Online");
        if (SwitchingToOffline)
        {
            Helpers.AppendIfNotEmpty(sb, ", ");
            sb.Append("SwitchingToOffline");
        }
        if (SwitchingToCloud)
        {
            Helpers.AppendIfNotEmpty(sb, ", ");
            sb.Append("SwitchingToCloud");
        }
        if (SyncingToCloud)
        {
            Helpers.AppendIfNotEmpty(sb, ", ");
            sb.Append("SyncingToCloud");
        }
        // All three values stay apart: true prints the name, false prints it with a "!" prefix,
        // and null prints nothing.
        if (OfflineSyncComplete == true)
        {
            Helpers.AppendIfNotEmpty(sb, ", ");
            sb.Append("OfflineSyncComplete");
        }
        else if (OfflineSyncComplete == false)
        {
            Helpers.AppendIfNotEmpty(sb, ", ");
            sb.Append("!OfflineSyncComplete");
        }
        if (MainScreen != MainScreenViewType.None)
        {
            Helpers.AppendIfNotEmpty(sb, ", ");
            sb.AppendFormat("{0} {1}", nameof(MainScreen), MainScreen);
        }

        return sb.ToString();
    }
}
