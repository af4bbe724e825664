namespace Pelberia.Common.Services
{
    /// <summary>
    /// The icon a message box shows beside its text; None shows no icon.
    /// </summary>
    public enum MessageIcon
    {
        None,
        Error,
        Warning,
        Question,
        Information
    }
}
