namespace Pelberia.Editor.ViewModel.Panels;

/// <summary>An edit that cannot be opened for the sport the user has selected. The message is shown to the user as is.</summary>
public class InvalidOperationForSelectedSportException : InvalidOperationException
{
    public InvalidOperationForSelectedSportException(string message) : base(message)
    {
    }
}
