namespace Pelberia.Baseball.Video.EditorApp
{
    /// <summary>
    /// A step of launching the editor, with the text shown to the user.
    /// </summary>
    public sealed class EditorLauncherStatus
    {
        public EditorLauncherStatus(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
