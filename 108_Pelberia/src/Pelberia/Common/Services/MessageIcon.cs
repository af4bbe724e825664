namespace Pelberia.Common.Services
{
    /// <summary>
    /// The icon shown beside the text of a message box (INotificationService.ShowMessage).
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
