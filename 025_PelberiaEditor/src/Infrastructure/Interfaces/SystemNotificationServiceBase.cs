/*
 * Base for platform notification services: subclasses implement showing and hiding, while button
 * actions are kept here by activity name for the subclasses to invoke.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces;

public abstract class SystemNotificationServiceBase : ISystemNotificationService
{
    protected Dictionary<string, Action<string>> Actions { get; } = new();

    public abstract void Show(
        string title,
        string message,
        string buttonName,
        string activityName,
        string activityId,
        string? groupId = null,
        bool bringToForeground = true,
        bool isSilent = false);

    public abstract void Hide(string groupId);

    public void RegisterButtonAction(string activityName, Action<string> action)
    {
        // Registering the same activity name again replaces the earlier action.
        Actions[activityName] = action;
    }
}
