/*
 * Logger tracking commands specialised to baseball logger tracking records.
 */
using LanvaLix.Payroll;
using Pelberia.Api.Commands.Operations;

namespace Pelberia.Api.Commands.Baseball
{
    public interface IBaseballLoggerTrackingCommands : ILoggerTrackingCommands<BaseballLoggerTracking>
    {
    }
}
