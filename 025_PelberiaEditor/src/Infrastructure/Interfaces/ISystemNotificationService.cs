/*
 * Shows and hides system notifications by an optional group id. Maps activity names to button
 * callbacks that receive a nullable string.
 */
namespace Pelberia.Editor.Infrastructure.Interfaces
{
    public interface ISystemNotificationService
    {
        /// <summary>
        /// By default groupId is null, the app is brought to the foreground and sound is not
        /// silenced.
        /// </summary>
        void Show(string title, string message, string buttonName, string activityName, string activityId, string? groupId = null, bool bringToForeground = true, bool isSilent = false);
        void Hide(string? groupId);
        void RegisterButtonAction(string activityName, Action<string?> action);
    }
}
