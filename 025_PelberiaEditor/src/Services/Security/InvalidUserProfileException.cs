namespace Pelberia.Editor.Services.Security
{
    /// <summary>
    /// The signed-in user's profile lacks what the Editor needs (a team, league or league
    /// permissions); the sign-in is refused.
    /// </summary>
    public class InvalidUserProfileException : Exception
    {
        public InvalidUserProfileException(string message) : base(message)
        {
        }
    }
}
