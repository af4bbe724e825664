/*
 * Declares payroll period commands: list periods and their loggers, lock a period, and start and
 * poll payroll generation.
 */
using LanvaLix.Operations;
using LanvaLix.Payroll;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Sport;

namespace Pelberia.Api.Commands.Operations
{
    public interface IPayrollPeriodsCommands : IReadWriteCommands<Period>
    {
        /// <summary>
        /// Returns a bare list, not a Response.
        /// </summary>
        Task<List<Period>> GetAllPeriods();

        Task<Response<IEnumerable<LoggerRef>>> GetLoggers(string payrollPeriodId);

        /// <summary>
        /// Returns a plain Task, so completion or an exception is the only signal the call gives.
        /// </summary>
        Task LockPeriod(string payrollPeriodId);

        /// <summary>
        /// Takes an inactivity limit in seconds and a sport id, and returns a string in a Response.
        /// </summary>
        Task<Response<string>> GeneratePayrolls(string payrollPeriodId, int maxInactiveTimeSeconds, string sportId);

        /// <summary>
        /// Takes a request id string and returns a Period paired with a bool.
        /// </summary>
        Task<Response<Tuple<Period, bool>>> PollPeriod(string generatePayrollRequestId);
    }
}
