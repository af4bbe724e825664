/*
 * Defines three sleep states and a service that registers and unregisters activities per state.
 * Each activity is identified by a key string.
 */
namespace Pelberia.Editor.Infrastructure.Services
{
    public enum SleepState
    {
        /// <summary>
        /// First member, so an unset SleepState value reads as AppRunning.
        /// </summary>
        AppRunning,
        Display,
        SystemSleep
    }

    public interface ISystemSleepService
    {
        void RegisterActivity(SleepState state, string activityKey);
        void UnregisterActivity(SleepState state, string activityKey);
    }
}
