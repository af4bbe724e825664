/*
 * Extends the generic logger tracking commands for BasketballLoggerTracking with activity and
 * clock tracking, a lookup of loggers by game and phase, and a game's logging history.
 */
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Operations;
using LanvaLix.Payroll;

namespace Pelberia.Api.Commands.Operations
{
    public interface IBasketballLoggerTrackingCommands : ILoggerTrackingCommands<BasketballLoggerTracking>
    {
        Task TrackBasketballActivity(BasketballLoggerClientTracking basketballLoggerClientTracking);
        Task TrackClock(BasketballLoggerClockTracking loggerClock);
        /// <summary>
        /// Logger is written with its full namespace, LanvaLix.Operations; gameIid is a signed int
        /// here, not the uint used by the pipeline commands.
        /// </summary>
        Task<PagedResponse<LanvaLix.Operations.Logger>> GetLoggersOnGameByPhase(int gameIid, LoggerTrackingActionType phase);

        /// <summary>
        /// Get the game's logging history.
        /// </summary>
        /// <param name="gameIid">Logging game IID.</param>
        Task<PagedResponse<LoggingHistory>> GetLoggingHistory(int gameIid);
    }
}
