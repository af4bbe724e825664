/*
 * Contract for resetting application state through one parameterless call.
 */
namespace TelvaRia.Core.Services.AppState;

public interface IAppStateResettingService
{
    void Reset();
}
