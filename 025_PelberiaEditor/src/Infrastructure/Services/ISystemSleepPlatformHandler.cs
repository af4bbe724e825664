/*
 * Receives an array of active sleep states to apply at platform level.
 */
namespace Pelberia.Editor.Infrastructure.Services
{
    public interface ISystemSleepPlatformHandler
    {
        void SetSleepState(SleepState[] activeStates);
    }
}
