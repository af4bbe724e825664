namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>A team-site playlist that is no longer available to open. The message is shown to the user as is.</summary>
public class TeamSitePlaylistNotAvailableException : InvalidOperationException
{
    public TeamSitePlaylistNotAvailableException(string message) : base(message)
    {
    }
}
