/*
 * Declares payment group commands beyond plain read and write: numeric lookup and batch changes to
 * logger rates.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaLix;
using LanvaLix.Payroll;

namespace Pelberia.Api.Commands.Operations;

/// <summary>
/// Adds calls that read a group by numeric iid and change its logger rates in batches.
/// </summary>
public interface IPaymentGroupsCommand
    : IReadWriteCommands<PaymentGroup>
{
    Task<Response<PaymentGroup>> GetByIid(uint iid, CancellationToken cancellationToken = default);
    Task<Response> UpdateLoggerRates(uint iid, ICollection<LoggerRate> rates);
    /// <summary>
    /// Takes the destination group's iid and the rates to copy into it.
    /// </summary>
    Task<Response> CopyLoggerRates(uint destinationPaymentGroupIid, ICollection<LoggerRate> rates);
    Task<Response> CreateLoggerRates(uint iid, ICollection<LoggerRate> rates);
    /// <summary>
    /// Deletes rates by their string ids, unlike the create and update calls, which take rate
    /// objects.
    /// </summary>
    Task<Response> DeleteLoggerRates(uint iid, List<string> rateIds);
    /// <summary>
    /// Takes only rates, with no group iid.
    /// </summary>
    Task<Response> AddLeagueToPaymentGroups(ICollection<LoggerRate> rates);
}
